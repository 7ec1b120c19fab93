/*
 * Turns command objects into framed bytes and back for one client connection, over a transport
 * that derived classes supply through the abstract Send. Outgoing commands are written by
 * CmdToBuffer into a pooled buffer as one index byte followed by the command's own fields.
 * Incoming reads go through OnDataRecieved, which splits them into commands, keeps a trailing
 * partial command for the next read, and runs each command's handler through CommandHandler. Init
 * must run first: it creates the liveness checker that OnConnectionEstablished starts and
 * CheckPeriod reads, and DeInit stops and unhooks it again.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Net.Sockets;

using WelmeTix;


namespace TorroRo
{	
	public abstract class ClientNetworkConnection: NetworkConnection
		, IClientNetworkConnection
	{
		#region Properties
		
		public abstract ConnectionChecker ConnectionChecker { get; }
		
		public Action<IClientNetworkConnection> EventClientConnected { get; set; }
		public Action<IClientNetworkConnection> EventClientConnectFailed { get; set; }
		public Action<IClientNetworkConnection> EventClientDisconnected { get; set; }
		public Action<IClientNetworkConnection, CmdDesc> EventCmdRecieved { get; set; }
		public Action<IClientNetworkConnection, CmdDesc> EventCmdSent { get; set; }
		#endregion
		//
		#region Methods
		
		public virtual void Init(String address, Int32 port)
		{
			// Passing false creates only the liveness checker, not a ping controller.
			Init(false);
			HostPort = port;
		}
		
		public virtual void DeInit()
		{
			if (m_pingController != null)
			{
				m_pingController.EventDisconnected -= OnPingDisconnected;
				m_pingController.Stop();
			}
			if (m_aliveCheker != null)
			{
				m_aliveCheker.EventDisconnected -= OnConnectionDisconnected;
				m_aliveCheker.Stop();
			}
			IsStarted = false;
			HostPort = 0;
			CommandHandler = DefaultCommandHandlerFunction;
		}
		
		public Boolean Send(CmdDesc cmdDesc)
		{
			Byte[] buffer;
			Int32 length;
			
			// A false result here means no buffer was available, and the connection has already
			// been reported stopped.
			if (!CmdToBuffer(cmdDesc, out buffer, out length))
				return false;

			Boolean result = false;
			lock (m_stopSync)
			{
				if (IsStarted)
				{
					result = true;
					try
					{
						Send(buffer, 0, length);
					}
					catch (Exception ex)
					{
						Logger.LogError(ex.ToString());
						result = false;
					}
				}
			}

			// A sent buffer is not returned here; OnDataSent is where it goes back to the cacher,
			// while an unsent one goes back at once.
			if (!result)
				m_bufferCacher.ReturnBuffer(buffer);

			if (result)
				OnCmdSent(cmdDesc);

			// Once written, the command object goes back to the pool unless DoesNotReturn was set
			// to keep it in use.
			if (!cmdDesc.DoesNotReturn)
				cmdDesc.ReturnToPool();

			return result;
		}
		
		public Boolean Disconnect()
		{
			lock (m_stopSync)
			{
				if (!IsStarted)
					return false;

			}
			OnConnectionStopped();
			return true;
		}
		
		public void DefaultCommandHandlerFunction(CmdHandlerBase handler)
		{
			handler.Execute();
		}
		#endregion

		
		#region Protected Properties
		/// <summary>
		/// A command, index byte included, must fit in one BufferSize buffer: the MemoryStream over
		/// it cannot grow, so a longer write throws.
		/// </summary>
		private const Int32 BuffersCount = 3;
		protected const Int32 BufferSize = 4096;
		
		protected readonly NetworkBufferCacher m_bufferCacher = new NetworkBufferCacher
				(BuffersCount, BufferSize);

		protected object m_stopSync = new object();

		#endregion
		
		#region Protected Methods

		/// <summary>
		/// Example: a CmdPingDesc becomes buffer[0] = its index, then its 4-byte LastPingValue,
		/// giving length 5.
		/// </summary>
		protected Boolean CmdToBuffer(CmdDesc cmdDesc, out Byte[] buffer, out Int32 length)
		{
			length = 0;
			
			buffer = m_bufferCacher.GetBuffer();
			// Running out of buffers is treated as a lost connection.
			if (buffer == null)
			{
				OnConnectionStopped();
				return false;
			}

			Int32 index = CommandsHandler.GetCmdDescIndex(cmdDesc.GetType());
			// Only the low byte of the index is written, matching the one-byte read in
			// OnDataRecieved and the index limit checked in CommandsHandler.
			for(Int32 i = 0; i < 1; ++i)
			{
				buffer[i] = (Byte)index;
				index >>= 8;
			}
			using (MemoryStream memoryStream = new MemoryStream(buffer))
			{
				memoryStream.Position += 1;
				using(BinaryWriter writer = new BinaryWriter(memoryStream))
				{
					cmdDesc.WriteTo(writer);
					length = (Int32)memoryStream.Position;
				}
			}
			return true;
		}
		
		protected abstract void Send(Byte[] data, Int32 offset, Int32 length);
		
		/// <summary>
		/// A ping controller is created only when isFromServer is true; the liveness checker is
		/// always created but is not started until OnConnectionEstablished.
		/// </summary>
		protected virtual void Init(Boolean isFromServer)
		{
			if (isFromServer)
			{
				m_pingController = new PingController(this);
				m_pingController.EventDisconnected += OnPingDisconnected;
				m_pingController.Start();
			}
			
			m_aliveCheker = new NetworkConnectionChecker(this);
			m_aliveCheker.EventDisconnected += OnConnectionDisconnected;
			CommandHandler = DefaultCommandHandlerFunction;
			m_pendingData = null;

			IsStarted = true;
		}
		
		protected void OnCmdSent(CmdDesc cmdDesc)
		{
			EventCmdSent?.Invoke(this, cmdDesc);
		}
		
		protected void OnDataSent(Byte[] data, Int32 length)
		{
			m_bufferCacher.ReturnBuffer(data);
		}
		
		protected virtual Boolean OnDataRecieved(Byte[] data, Int32 length)
		{
			if (length < 1)
				return false;
			
			// The bytes of a command that had not fully arrived go before this read's.
			if (m_pendingData != null)
			{
				Byte[] joined = new Byte[m_pendingData.Length + length];
				Buffer.BlockCopy(m_pendingData, 0, joined, 0, m_pendingData.Length);
				Buffer.BlockCopy(data, 0, joined, m_pendingData.Length, length);
				data = joined;
				length = joined.Length;
				m_pendingData = null;
			}
			
			// One read may hold several commands back to back, the last perhaps only in part:
			// each whole one is decoded in turn.
			Int32 offset = 0;
			while (offset < length)
			{
			// Reads the one-byte command index; an index outside the registered commands stops
			// processing and returns false.
			Int32 index = 0;
			for(Int32 i = 0; i < 1; ++i)
			{
				index <<= 8;
				index += data[offset + i];
			}
			
			Type cmdDescType = CommandsHandler.TryGetCmdDescByIndex(index);
			if (cmdDescType == null)
				return false;

			CmdDesc cmdDesc = CommandsCacher.GetDesc(cmdDescType);
			// The stream starts at offset, so its Position after ReadFrom is the size of this
			// command, index byte included: with two 5-byte pings in a 10-byte read, offset goes
			// 0, 5, 10.
			using (MemoryStream memoryStream = new ReceivedDataStream(data, offset, length - offset))
			{
				// Skips the index byte; the reader sees only the received bytes, and ReadFrom stops
				// at its own fields, where the next command starts.
				memoryStream.Position += 1;
				using (BinaryReader reader = new BinaryReader(memoryStream))
				{
					try
					{
						cmdDesc.ReadFrom(reader);
						offset += (Int32)memoryStream.Position;
					}
					catch(EndOfStreamException)
					{
						// The command runs past the bytes received so far: they wait for the next read.
						m_pendingData = new Byte[length - offset];
						Buffer.BlockCopy(data, offset, m_pendingData, 0, m_pendingData.Length);
						CommandsCacher.ReturnDesc(cmdDesc);
						return true;
					}
					catch(Exception ex)
					{
						Logger.LogWarning("Error on reading user desc. " + Environment.NewLine + ex.ToString());
						return false;
					}
				}
			}
			
			// Raised before the handler lookup, so it fires even for commands that have no
			// handler.
			EventCmdRecieved?.Invoke(this, cmdDesc);
			
			Type cmdHandlerType = CommandsHandler.TryGetCmdHandlerByCmdDesc(cmdDescType);
			if (cmdHandlerType == null)
			{
				Logger.LogWarning("Cmd handler not found for cmd desc '" + cmdDescType + "'");
				return false;
			}
			
			// The handler and, unless DoesNotReturn is set, the desc go back to their pools as
			// soon as CommandHandler returns, so a replacement CommandHandler must finish with
			// them before it returns.
			CmdHandlerBase cmdHandler = CommandsCacher.GetHandler(cmdHandlerType);
			cmdHandler.Init(this, cmdDesc);
			CommandHandler.Invoke(cmdHandler);
			if (!cmdDesc.DoesNotReturn)
				CommandsCacher.ReturnDesc(cmdDesc);
			CommandsCacher.ReturnHandler(cmdHandler);
			}

			return true;
		}
		
		protected virtual void OnConnectionEstablished()
		{
			m_aliveCheker.Start();
			EventClientConnected?.Invoke(this);
		}
		
		protected virtual void OnConnectionFailed()
		{
			EventClientConnectFailed?.Invoke(this);
		}
		
		protected virtual void OnConnectionStopped()
		{
            Logger.LogWarning("ClientNetworkConnection OnConnectionStopped " + new StackTrace());
			EventClientDisconnected?.Invoke(this);
		}

		#endregion

		[Conditional("DEBUG_CLIENT_NETWORK_CONNECTION"), DebuggerStepThrough]
		void Log(String msg)
		{
			Logger.Log("ClientNetworkConnection: " + msg);
		}

		#region Private Methods
		
		private void OnConnectionDisconnected()
		{
			OnConnectionStopped();
		}
		
		private void OnPingDisconnected()
		{
			OnConnectionStopped();
		}

		#endregion
		

		#region Private Methods
		#region Private Properties
		PingController m_pingController = null;
		NetworkConnectionChecker m_aliveCheker = null;
		/// <summary>
		/// Bytes of a command split across reads, kept from the end of one read to be put in front
		/// of the next.
		/// </summary>
		Byte[] m_pendingData = null;
		#endregion
		
		
		#region Public Properties
		public Int32 CheckPeriod
		{
			get { return m_aliveCheker.CheckPeriod; }
			set { m_aliveCheker.CheckPeriod = value; }
		}

		/// <summary>
		/// Receives every handler built for an incoming command; it can be replaced to run handlers
		/// elsewhere, but Init and DeInit reset it to DefaultCommandHandlerFunction.
		/// </summary>
		public Action<CmdHandlerBase> CommandHandler { get; set; }
		
		public Int32 ClientId { get; internal set; }
		public Int32 HostPort { get; private set; }
		
		internal PingController PingController
		{
			get
			{
				return m_pingController;
			}
		}
		#endregion
		
		#endregion
		
		/// <summary>
		/// The received bytes; a read past them throws, so a command that has not fully arrived is
		/// told apart from one that has (BinaryReader.ReadBytes would return fewer bytes instead).
		/// </summary>
		sealed class ReceivedDataStream : MemoryStream
		{
			public ReceivedDataStream(Byte[] data, Int32 offset, Int32 count) : base(data, offset, count) { }
			
			public override Int32 Read(Byte[] buffer, Int32 offset, Int32 count)
			{
				// A zero-length read at the end still returns 0 rather than throwing.
				if (count > 0 && Position >= Length)
					throw new EndOfStreamException();
				return base.Read(buffer, offset, count);
			}
		}
	}
}
