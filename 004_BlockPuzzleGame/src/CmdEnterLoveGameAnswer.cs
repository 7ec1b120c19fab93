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
        // Deferred to the main thread; subscribers see Desc only after Execute has returned.
        MainThread.Call(() =>
            ActionExtentions.SafeInvoke(EventExecute, Desc));
    }
}
