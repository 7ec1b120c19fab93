using System;
using WelmeTix;
using GalveDor;
using TorroRo;

[CmdHandler(typeof(CmdLoveGamePresentBoughtAnswerDesc))]
public class CmdLoveGamePresentBoughtAnswer : CmdHandler<CmdLoveGamePresentBoughtAnswerDesc>
{
    public static event Action<CmdLoveGamePresentBoughtAnswerDesc> EventExecute;

    public override void Execute()
    {
        // Main-thread dispatch lets subscribers update Unity state when a gift purchase is
        // answered.
        // Kept out of the pool until the listeners on the main thread have read it.
        var desc = Desc;
        desc.DoesNotReturn = true;
        MainThread.Call(() => { ActionExtentions.SafeInvoke(EventExecute, desc); desc.ReturnToPool(); });
    }
}
