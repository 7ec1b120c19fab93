using System;
using WelmeTix;
using TorroRo;
using GalveDor;

[CmdHandler(typeof(CmdEnterBlackJackGameAnswerDesc))]
public class CmdEnterBlackJackGameAnswer : CmdHandler<CmdEnterBlackJackGameAnswerDesc>
{
	public static event Action<CmdEnterBlackJackGameAnswerDesc> EventExecute;
	
	//==== Socket methods ==================================================================================================
	public override void Execute()
	{
		// Hands the answer to listeners on the main thread, where Unity objects can be used.
		// Kept out of the pool until the listeners on the main thread have read it.
		var desc = Desc;
		desc.DoesNotReturn = true;
		MainThread.Call(() => { EventExecute.SafeInvoke(desc); desc.ReturnToPool();
		});
	}
}
