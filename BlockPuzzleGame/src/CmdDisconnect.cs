using System;
using WelmeTix;
using GalveDor;
using TorroRo;

[CmdHandler(typeof(CmdDisconnectDesc))]
public class CmdDisconnect : CmdHandler<CmdDisconnectDesc>
{
    public static event Action<CmdDisconnectDesc> EventExecute;

    public override void Execute()
    {
        // Subscribers are queued for the main thread, so they run after Execute returns.
        // Kept out of the pool until the listeners on the main thread have read it.
        var desc = Desc;
        desc.DoesNotReturn = true;
        MainThread.Call(() =>
        {
            ActionExtentions.SafeInvoke(EventExecute, desc);
            desc.ReturnToPool();
        });
    }
}
