/*
 * Keeps the server's registry of client connections keyed by integer id. Subclasses report new
 * connections through OnClientConnected, which assigns an id, applies the ping delay and command
 * handler and subscribes to the client's events; disconnects remove the entry and tear the client
 * down. Send, SendAll, Kick and SetClientPingCheckDelay look clients up under the m_clients lock
 * but call into them outside it. Start requires an empty registry, and Stop calls OnStoped and
 * deinitializes every client.
 */
using System.Linq;

namespace TorroRo {
	using System.Collections.Generic;
	using WelmeTix;

	public interface IServerNetworkConnection {
		void Start();
		void Stop();

		bool Send(int clientId, CmdDesc cmdDesc);
		bool SendAll(CmdDesc cmdDesc);

		bool Kick(int clientId);

		int ClientPingCheckDelay {get;set;}
	}

	public abstract class NetworkConnection {
		public const int CommandIndexSize = 1;//byte for command type. for disconnect command index = CommandIndexSize

		public bool IsStarted {
			get;
			protected set;
		}
	}

	public abstract class ServerNetworkConnection : NetworkConnection, IServerNetworkConnection {
		protected object m_stopSync = new object();
		protected Dictionary<int, ClientNetworkConnection> m_clients = new Dictionary<int, ClientNetworkConnection>();

		public System.Action<ServerNetworkConnection, int> EventClientConnected {get;set;}
		public System.Action<ServerNetworkConnection, int> EventClientDisconnected {get;set;}

		public System.Action<ServerNetworkConnection, int, CmdDesc> EventClientCmdSent { get; set; }
		public System.Action<ServerNetworkConnection, int, CmdDesc> EventClientCmdRecieved { get; set; }
		/// <summary>
		/// Ids start at 1 because TryGetClientId returns 0 for an unregistered connection.
		/// </summary>
		int m_clientIndex = 1;

		/// <summary>
		/// ping check delay for new clients.
		/// </summary>
#pragma warning disable 0108,0114
		public int ClientPingCheckDelay { get; set; }
#pragma warning restore 0108,0114
		/// <summary>
		/// Produces each new client's id; defaults to the counter below and can be replaced only
		/// before Start.
		/// </summary>
		System.Func<int> m_nextClientIdFunc = null;

		internal System.Func<int> NextClientIdFunc {
			get {
				return m_nextClientIdFunc;
			}
			set {
				Assert.TestStrong(IsStarted == false, "Try to set next client id function but serv connection already started");
				m_nextClientIdFunc = value;
			}
		}

		/// <summary>
		/// Handle all new clients command
		/// </summary>
		public System.Action<CmdHandlerBase> CommandHandler { get; set; }

		protected ServerNetworkConnection() {
			ClientPingCheckDelay = PingController.DefaultPingCheckDelay;
			m_nextClientIdFunc = GetNextClientId;
		}

		public virtual void DeInit() {
			Stop();
			CommandHandler = null;
		}

		public void Start() {
			Assert.TestStrong(IsStarted == false, "Try to start netwok but it already started");
			// Stop clears the registry, so a restart begins with no clients.
			Assert.TestStrong(m_clients.Count == 0, "Try to start Server network connection with old clients");

			IsStarted = true;
			OnStarted();
		}

		public void Stop() {
			lock (m_stopSync) {
				if (IsStarted == false)
					return;
				IsStarted = false;

				OnStoped();

				//stop connections
				lock (m_clients) {
					// Handlers are detached before DeInit, so a disconnect event raised during
					// DeInit cannot reach OnClientDisconnected while the dictionary is being
					// iterated.
					foreach (var kv in m_clients) {
						OnRemoveClient(kv.Value);
						kv.Value.DeInit();
					}
					m_clients.Clear();
				}
			}
		}

		public bool Send(int clientId, CmdDesc cmdDesc) {
			ClientNetworkConnection clientConnection = null;
			lock (m_clients) {
				clientConnection = TryGetClientById(clientId);
			}
			if (clientConnection == null) {
				// With no such client the descriptor goes back to the pool here, unless it is
				// flagged DoesNotReturn.
				if(cmdDesc.DoesNotReturn == false)
					cmdDesc.ReturnToPool();
				return false;
			}
			return clientConnection.Send(cmdDesc);
		}

		public bool SendAll(CmdDesc cmdDesc) {
			ClientNetworkConnection[] clients = null;
			lock (m_clients) {
				if (IsStarted == false) {
					return false;
				}

				// Sends work on a snapshot, so no client call happens while m_clients is locked.
				clients = m_clients.Values.ToArray();
			}
			// The same descriptor is passed to every client, so it goes back to the pool once, after all.
			bool doesNotReturn = cmdDesc.DoesNotReturn;
			cmdDesc.DoesNotReturn = true;
			foreach (var v in clients) {
				v.Send(cmdDesc);
			}
			cmdDesc.DoesNotReturn = doesNotReturn;
			if (!doesNotReturn)
				cmdDesc.ReturnToPool();
			return true;
		}

		public bool Kick(int clientId) {
			ClientNetworkConnection client = null;
			lock (m_clients) {
				if (IsStarted == false)
					return false;

				client = TryGetClientById(clientId);
				if (client == null)
					return false;
			}

			// Disconnect runs outside the lock; this method does not remove the registry entry
			// itself.
			return client.Disconnect();
		}

		public bool SetClientPingCheckDelay(int clientId, int checkDelay) {
			ClientNetworkConnection client = null;
			lock (m_clients) {
				if (IsStarted == false)
					return false;

				client = TryGetClientById(clientId);
				if (client == null)
					return false;
			}

			// The CheckDelay setter also updates the client's CheckPeriod and may bring its next
			// ping forward.
			client.PingController.CheckDelay = checkDelay;
			return true;
		}

		protected virtual void Init() {
		}

		protected virtual void OnStarted() {
		}

		protected virtual void OnStoped() {
		}

		protected virtual void OnAddClient(ClientNetworkConnection clientConnection) {
			clientConnection.EventClientDisconnected += OnClientDisconnected;
			clientConnection.EventCmdRecieved += OnClientRecieved;
			clientConnection.EventCmdSent += OnClientSent;
		}

		protected virtual void OnRemoveClient(IClientNetworkConnection clientConnection) {
			clientConnection.EventCmdSent -= OnClientSent;
			clientConnection.EventCmdRecieved -= OnClientRecieved;
			clientConnection.EventClientDisconnected -= OnClientDisconnected;
		}

		protected void OnClientConnected(ClientNetworkConnection clientConnection) {
			int clientId = 0;

			// Delay and handler are applied before the client is registered and its events
			// subscribed.
			clientConnection.PingController.CheckDelay = ClientPingCheckDelay;
			if(CommandHandler != null)
				clientConnection.CommandHandler = CommandHandler;

			lock (m_clients) {
				// The id is drawn inside the lock, so the default counter gives concurrent
				// connects distinct ids; Dictionary.Add throws if a custom function repeats an id.
				clientId = NextClientIdFunc(); 
				m_clients.Add(clientId, clientConnection);
				clientConnection.ClientId = clientId;

				OnAddClient(clientConnection);
			}

			if(EventClientConnected != null)
				EventClientConnected.Invoke(this, clientId);
		}

		protected void OnClientDisconnected(IClientNetworkConnection clientConnection) {
			Logger.LogWarning("OnClientDisconnected " + new System.Diagnostics.StackTrace());
			int clientId = 0;
			lock (m_clients) {
				clientId = TryGetClientId(clientConnection);
				// 0 means the connection is not in the registry.
				if (clientId == 0) {
					Assert.Throw("Client not found");
				}

				m_clients.Remove(clientId);
			}
			// Unsubscribing and DeInit run outside the lock after the entry is removed, so late
			// events from this client are dropped by the id lookups.
			OnRemoveClient(clientConnection);
			clientConnection.DeInit();
			if(EventClientDisconnected != null)
				EventClientDisconnected.Invoke(this, clientId);
		}

		protected void OnClientSent(IClientNetworkConnection clientConnection, CmdDesc cmdDesc) {
			int clientId = 0;
			lock (m_clients) {
				clientId = TryGetClientId(clientConnection);
				// Events from a connection no longer registered are not forwarded.
				if (clientId == 0) {
					return;
				}
			}
			if (EventClientCmdSent != null)
				EventClientCmdSent(this, clientId, cmdDesc);
		}

		void OnClientRecieved(IClientNetworkConnection clientConnection, CmdDesc cmdDesc) {
			int clientId = 0;
			lock (m_clients) {
				clientId = TryGetClientId(clientConnection);
				if (clientId == 0) {
					return;
				}
			}
			if (EventClientCmdRecieved != null)
				EventClientCmdRecieved(this, clientId, cmdDesc);
		}

		int GetNextClientId() {
			return m_clientIndex++;
		}

		protected ClientNetworkConnection TryGetClientById(int clientId) {
			ClientNetworkConnection clientConnection = null;
			if (m_clients.TryGetValue(clientId, out clientConnection) == false) {
				return null;
			}

			return clientConnection;
		}

		/// <summary>
		/// Linear scan comparing references; returns 0 when nothing matches.
		/// </summary>
		protected int TryGetClientId(IClientNetworkConnection clientConnection) {
			foreach (var kv in m_clients) {
				if (kv.Value == clientConnection) {
					return kv.Key;
				}
			}
			return 0;
		}
	}
}
