/*
 * Presents several server transports as one server. Each added ServerNetworkConnection draws
 * client ids from one shared counter, so ids are unique across transports. Its connect and
 * disconnect events record which transport owns each id. Send and Kick look up that owner to route
 * a call, while SendAll goes to every transport. Transports and the ping delay have to be set
 * before Start, as the asserts require. The transports' client events are re-raised here without
 * the transport argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WelmeTix;

namespace TorroRo
{
    public class MixedServerNetworkConnection : IServerNetworkConnection
    {
        #region Fields
        /// <summary>
        /// Holds the transports in the order they were added; Start, Stop and SendAll visit them in
        /// that order.
        /// </summary>
        readonly List<ServerNetworkConnection> m_connections = new List<ServerNetworkConnection>();
        /// <summary>
        /// Routing table from client id to the transport that reported its connection. Every access
        /// is done under a lock on the dictionary itself.
        /// </summary>
        readonly Dictionary<int, ServerNetworkConnection> m_clientConnections = new Dictionary<int, ServerNetworkConnection>();

        bool m_isStarted = false;
        int m_clientIndex = 0;

        /// <summary>
        /// Setting this pushes the value to every transport already added. Transports added later
        /// receive it in AddServerNetworkConnection.
        /// </summary>
        public int ClientPingCheckDelay
        {
            get { return m_clientPingCheckDelay; }
            set 
            {
                Assert.TestStrong(!m_isStarted, "Try set client ping check delay but server already started");
                m_clientPingCheckDelay = value;
                foreach (var connection in m_connections)
                {
                    connection.ClientPingCheckDelay = value;
                }
            }
        }
        int m_clientPingCheckDelay = PingController.DefaultPingCheckDelay;
        #endregion

        #region IServerNetworkConnection implementation
        /// <summary>
        /// Deinitializes and forgets every transport and every client id. After this, Start has no
        /// transports until new ones are added.
        /// </summary>
        public void DeInit()
        {
            m_isStarted = false;
            lock (m_connections)
            {
                foreach (var connection in m_connections)
                {
                    connection.DeInit();
                }
                m_connections.Clear();
            }

            lock (m_clientConnections)
            {
                m_clientConnections.Clear();    
            }
        }

        public void AddServerNetworkConnection(ServerNetworkConnection connection)
        {
            connection.ClientPingCheckDelay = ClientPingCheckDelay;
            // All transports share GetNextClientId, which keeps ids distinct across them and lets
            // a single dictionary map each id to its transport.
            connection.NextClientIdFunc = GetNextClientId;
            // The connect and disconnect events maintain the routing table; the command events are
            // only forwarded.
            connection.EventClientConnected += OnClientConnected;
            connection.EventClientDisconnected += OnClientDisconnected;
            connection.EventClientCmdSent += OnClientCmdSent;
            connection.EventClientCmdRecieved += OnClientCmdRecieved;
            m_connections.Add(connection);
            Assert.TestStrong(!m_isStarted, "Try to add connection but server already started");
        }

        public void Start()
        {
            foreach (var connection in m_connections)
            {
                connection.Start();
            }

            m_isStarted = true;
        }

        public void Stop()
        {
            m_isStarted = false;
            foreach (var connection in m_connections)
            {
                connection.Stop();
            }
        }

        // cmdDesc will be dispose from CmdDescPool 
        public bool Send(int clientId, CmdDesc cmdDesc)
        {
            ServerNetworkConnection connection = null;
            lock (m_clientConnections)
            {
                // Only the lookup is done under the lock; the send itself runs outside it. An id
                // that never connected, has disconnected or was cleared by DeInit gives false.
                m_clientConnections.TryGetValue(clientId, out connection);
            }

            if (connection == null)
            {
                return false;
            }

            return connection.Send(clientId, cmdDesc);
        }

        // cmdDesc will be dispose from CmdDescPool 
        public bool SendAll(CmdDesc cmdDesc)
        {
            // Results are combined with &= so a failing transport does not stop the others from
            // being tried. For results true, false, true the method returns false, but the third
            // transport still sent.
            var isOk = true;
            // Each transport sends the same descriptor, so it goes back to the pool once, after all.
            bool doesNotReturn = cmdDesc.DoesNotReturn;
            cmdDesc.DoesNotReturn = true;
            lock (m_connections)
            {
                foreach (var connection in m_connections)
                {
                    isOk &= connection.SendAll(cmdDesc);
                }
            }
            // Restoring the caller's flag means a descriptor the caller had already marked
            // DoesNotReturn is left with the caller instead of being returned here.
            cmdDesc.DoesNotReturn = doesNotReturn;
            if (!doesNotReturn)
                cmdDesc.ReturnToPool();

            return isOk;
        }

        public bool Kick(int clientId)
        {
            ServerNetworkConnection connection = null;
            lock (m_clientConnections)
            {
                m_clientConnections.TryGetValue(clientId, out connection);
            }

            if (connection == null)
            {
                return false;
            }

            // Kick is routed the same way as Send and returns false for an unknown id.
            return connection.Kick(clientId);
        }
        #endregion

        #region Index method
        /// <summary>
        /// Interlocked.Increment returns the new value, so the first id is 1. Calls from different
        /// transports at the same moment still get distinct ids.
        /// </summary>
        int GetNextClientId()
        {
            return Interlocked.Increment(ref m_clientIndex);
        }
        #endregion

        #region Callbacks
        // Client Id
        public Action<int> EventClientConnected;

        // Client Id
        public Action<int> EventClientDisconnected;

        // ClientId, CmdDesc, // cmdDesc will be dispose from CmdDescPool 
        public Action<int, CmdDesc> EventClientCmdSent;

        // ClientId, CmdDesc, // cmdDesc will be dispose from CmdDescPool
        public Action<int, CmdDesc> EventClientCmdRecieved;
        #endregion

        #region Listeners
        void OnClientConnected(ServerNetworkConnection connection, int clientId)
        {
            Assert.TestStrong(m_connections.Contains(connection), "Recieved client connected event with unknown connection");
            lock (m_clientConnections)
            {
                // Dictionary.Add throws if the id is already mapped. The event is raised after the
                // lock is released.
                m_clientConnections.Add(clientId, connection);
            }

            if (EventClientConnected != null)
            {
                EventClientConnected(clientId);
            }
        }

        void OnClientDisconnected(ServerNetworkConnection connection, int clientId)
        {
            Assert.TestStrong(m_connections.Contains(connection), "Recieved client disconnected event with unknown connection");
            lock (m_clientConnections)
            {
                // Removing an id that is not present does nothing, and subscribers are still
                // notified.
                m_clientConnections.Remove(clientId);
            }

            if (EventClientDisconnected != null)
            {
                EventClientDisconnected(clientId);
            }
        }

        void OnClientCmdSent(ServerNetworkConnection connection, int clientId, CmdDesc cmdDesc)
        {
            if (EventClientCmdSent != null)
            {
                EventClientCmdSent(clientId, cmdDesc);
            }
        }

        void OnClientCmdRecieved(ServerNetworkConnection connection, int clientId, CmdDesc cmdDesc)
        {
            if (EventClientCmdRecieved != null)
            {
                EventClientCmdRecieved(clientId, cmdDesc);
            }
        }
        #endregion
    }
}
