using System;
using WelmeTix;
using GalveDor;
using TorroRo;

[CmdHandler(typeof(CmdChooseLovePreferencesAnswerDesc))]
public class CmdChooseLovePreferencesAnswer : CmdHandler<CmdChooseLovePreferencesAnswerDesc>
{
    public static event Action<CmdChooseLovePreferencesAnswerDesc> EventExecute;

    public override void Execute()
    {
        // Marshalled to the main thread so subscribers may touch Unity objects from this event.
        // Kept out of the pool until the listeners on the main thread have read it.
        var desc = Desc;
        desc.DoesNotReturn = true;
        MainThread.Call(() => { ActionExtentions.SafeInvoke(EventExecute, desc); desc.ReturnToPool(); });
    }
}
