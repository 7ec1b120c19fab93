/*
 * Reports each ping answer and its client id through one static event.
 */
using System;

using WelmeTix;

namespace TorroRo
{
	[CmdHandlerAttribute(typeof(CmdPingAnswerDesc))]
	class CmdPingAnswerHandle : CmdHandler<CmdPingAnswerDesc>
	{
		public static Action<Int32, CmdPingAnswerDesc> EventExecute;
		
		public override void Execute()
		{
			EventExecute?.Invoke(ClientId, Desc);
		}
	}
}
