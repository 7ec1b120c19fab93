using System;
using WelmeTix;
using GalveDor;
using TorroRo;

[CmdHandler(typeof(CmdEnterLoveGameAnswerDesc))]
public class CmdEnterLoveGameAnswer : CmdHandler<CmdEnterLoveGameAnswerDesc>
{
    public static event Action<CmdEnterLoveGameAnswerDesc> EventExecute;

    public override void Execute()
    {
        // Deferred to the main thread, so subscribers run after Execute has returned.
        // Kept out of the pool until the listeners on the main thread have read it.
        var desc = Desc;
        desc.DoesNotReturn = true;
        MainThread.Call(() => { ActionExtentions.SafeInvoke(EventExecute, desc); desc.ReturnToPool(); });
    }
}
