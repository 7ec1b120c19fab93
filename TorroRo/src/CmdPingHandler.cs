/*
 * Answers each ping on the same connection with a pooled CmdPingAnswerDesc, which Send gives back
 * to the pool, then reports the ping.
 */
using System;

using WelmeTix;

namespace TorroRo
{
	[CmdHandlerAttribute(typeof(CmdPingDesc))]
	public class CmdPingHandler : CmdHandler<CmdPingDesc>
	{
		public static Action<CmdPingDesc> EventExecute;
		
		public override void Execute()
		{
			CmdPingAnswerDesc cmd = CommandsCacher.GetDesc<CmdPingAnswerDesc>();
			SendBack(cmd);
			EventExecute?.Invoke(Desc);
		}
	}
}
