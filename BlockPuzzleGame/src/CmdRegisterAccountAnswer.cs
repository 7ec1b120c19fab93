/*
 * Relays each handled account-registration answer descriptor to the static EventExecute
 * subscribers.
 */
using System;
using WelmeTix;
using GalveDor;
using TorroRo;

[CmdHandler(typeof(CmdRegisterAccountAnswerDesc))]
public class CmdRegisterAccountAnswer : CmdHandler<CmdRegisterAccountAnswerDesc>
{
    public static event Action<CmdRegisterAccountAnswerDesc> EventExecute;

    public override void Execute()
    {
        // Subscribers are invoked inline and read Desc on the thread calling Execute.
        ActionExtentions.SafeInvoke(EventExecute, Desc);
    }
}
