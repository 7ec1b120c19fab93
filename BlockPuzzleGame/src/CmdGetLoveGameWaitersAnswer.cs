using System;
using WelmeTix;
using GalveDor;
using TorroRo;

[CmdHandler(typeof(CmdGetLoveGameWaitersAnswerDesc))]
public class CmdGetLoveGameWaitersAnswer : CmdHandler<CmdGetLoveGameWaitersAnswerDesc>
{
    public static event Action<CmdGetLoveGameWaitersAnswerDesc> EventExecute;

    public override void Execute()
    {
        // Queued onto the main thread, so the waiter list reaches subscribers on a later call.
        // Kept out of the pool until the listeners on the main thread have read it.
        var desc = Desc;
        desc.DoesNotReturn = true;
        MainThread.Call(() => { ActionExtentions.SafeInvoke(EventExecute, desc); desc.ReturnToPool(); });
    }
}
