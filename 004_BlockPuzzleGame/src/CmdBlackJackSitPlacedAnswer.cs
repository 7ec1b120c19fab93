using System;
using WelmeTix;
using TorroRo;
using GalveDor;

[CmdHandler(typeof(CmdBlackJackSitPlacedAnswerDesc))]
public class CmdBlackJackSitPlacedAnswer : CmdHandler<CmdBlackJackSitPlacedAnswerDesc>
{
	public static event Action<CmdBlackJackSitPlacedAnswerDesc> EventExecute;
	
	//==== Socket methods ==================================================================================================
	public override void Execute()
	{
		// Hands the answer to listeners on the main thread, where Unity objects can be used.
		MainThread.Call(() => { EventExecute.SafeInvoke(this.Desc);
		});
	}
}
