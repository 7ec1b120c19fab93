/*
 * Describes a client link: Init takes an address and port and DeInit tears it down. Settable
 * delegates report connect, connect failure, disconnect and each command sent or received.
 */
namespace TorroRo {
	public interface IClientNetworkConnection {
		System.Action<IClientNetworkConnection> EventClientConnected {get;set;}
		System.Action<IClientNetworkConnection> EventClientConnectFailed {get;set;}
		System.Action<IClientNetworkConnection> EventClientDisconnected {get;set;}

		System.Action<IClientNetworkConnection, CmdDesc> EventCmdRecieved {get;set;}
		System.Action<IClientNetworkConnection, CmdDesc> EventCmdSent {get;set;}

		void Init(string address, int port);
		void DeInit();

		bool Send(CmdDesc cmdDesc);
		bool Disconnect();

		int ClientId {get;}
	}
}
