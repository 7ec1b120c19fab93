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
        MainThread.Call(() =>
        {
            ActionExtentions.SafeInvoke(EventExecute, Desc);
        });
    }
}
