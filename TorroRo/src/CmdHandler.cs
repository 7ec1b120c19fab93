/*
 * Ties handlers to commands: CmdHandlerAttribute names the CmdDesc type a handler serves,
 * CommandsCacher hands out pooled CmdHandlerBase instances, and the connection calls Init with the
 * received desc before Execute runs.
 */
using System;

using WelmeTix;

namespace TorroRo
{
	public abstract class CmdHandler<T> : CmdHandlerBase
		where T : CmdDesc
	{
		private IClientNetworkConnection ClientConnection { get; set; }
		
		public Int32 ClientId
		{
			get
			{
				return ClientConnection.ClientId;
			}
		}
		
		public T Desc { get; private set; }

		public sealed override void Init(IClientNetworkConnection clientConnection, CmdDesc cmdDesc)
		{
			ClientConnection = clientConnection;
			// This throws InvalidCastException if the desc is not a T, so the attribute's type
			// must match T.
			Desc = (T)cmdDesc;
		}
		
		protected Boolean IsSameConnection(ClientNetworkConnection connection)
		{
			return connection == ClientConnection;
		}
		
		protected void SendBack(CmdDesc cmdDesc)
		{
			ClientConnection.Send(cmdDesc);
		}
		
		protected void Disconnect()
		{
			ClientConnection.Disconnect();
		}
	}
	
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class CmdHandlerAttribute : Attribute
	{
		public CmdHandlerAttribute(Type type)
		{
			// IsSubclassOf excludes CmdDesc itself, so only derived command types pass.
			Assert.TestStrong(type.IsSubclassOf(typeof(CmdDesc))
				, "Handler has attribute with type '" + type 
				+ "' wich is not CmdDesc");
			DescType = type;
		}
		
		public Type DescType { get; private set; }
	}
	
	public abstract class CmdHandlerBase
	{
		public abstract void Init(IClientNetworkConnection clientConnection, CmdDesc cmdDesc);
		public abstract void Execute();
	}
}
