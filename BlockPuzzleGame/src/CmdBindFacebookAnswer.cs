/*
 * Forwards each handled Facebook-bind answer descriptor to the static EventExecute subscribers.
 */
using System;
using WelmeTix;
using GalveDor;
using TorroRo;

[CmdHandler(typeof(CmdBindFacebookAnswerDesc))]
public class CmdBindFacebookAnswer : CmdHandler<CmdBindFacebookAnswerDesc>
{
    public static event Action<CmdBindFacebookAnswerDesc> EventExecute;

    public override void Execute()
    {
        // Subscribers run synchronously on the calling thread, before Execute returns.
        ActionExtentions.SafeInvoke(EventExecute, Desc);
    }
}
