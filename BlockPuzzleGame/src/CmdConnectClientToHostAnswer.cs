/*
 * Passes each handled client-to-host connection answer descriptor straight to the static
 * EventExecute subscribers.
 */
using System;
using WelmeTix;
using GalveDor;
using TorroRo;

[CmdHandler(typeof(CmdConnectClientToHostAnswerDesc))]
public class CmdConnectClientToHostAnswer : CmdHandler<CmdConnectClientToHostAnswerDesc>
{
    public static event Action<CmdConnectClientToHostAnswerDesc> EventExecute;

    public override void Execute()
    {
        // There is no main-thread hop here, so subscribers run synchronously on whatever thread
        // calls Execute.
        ActionExtentions.SafeInvoke(EventExecute, Desc);
    }
}
