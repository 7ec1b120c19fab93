using System;
using WelmeTix;
using TorroRo;
using GalveDor;

[CmdHandler(typeof(CmdAuthAccountAnswerDesc))]
public class CmdAuthAccountAnswer : CmdHandler<CmdAuthAccountAnswerDesc>
{
	public static event Action<CmdAuthAccountAnswerDesc> EventExecute;
	
	//==== Socket methods ==================================================================================================
	public override void Execute()
	{
		// Unlike the other answer handlers, listeners run on whatever thread calls Execute.
		EventExecute.SafeInvoke(this.Desc);
	}
}
