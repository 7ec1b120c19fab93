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
        MainThread.Call(() =>
            ActionExtentions.SafeInvoke(EventExecute, Desc));
    }
}
