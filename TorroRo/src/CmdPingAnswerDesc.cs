/*
 * Ping answer with no fields: on the wire it is only its index byte.
 */
namespace TorroRo
{
	public class CmdPingAnswerDesc : CmdDesc
	{
	}
}
