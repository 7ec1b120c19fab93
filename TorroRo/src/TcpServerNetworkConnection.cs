/*
 * Listens for TCP clients. Init stores the address and port, and OnStarted binds, listens and
 * begins accepting. Each accepted socket is wrapped in a TcpClientNetworkConnection and registered
 * through OnClientConnected before the next accept is issued, so one accept is pending at a time.
 * OnStoped closes the listening socket, and accept callbacks that arrive after that return early.
 * The #define enables the Log calls in this file.
 */
#define DEBUG_TCP_SERVER_CONNECTION
using System;
using System.Net;
using System.Net.Sockets;
using WelmeTix;
using System.Diagnostics;

namespace TorroRo
{
    public class TcpServerNetworkConnection : ServerNetworkConnection
    {
        #region Fields and Properties
        /// <summary>
        /// Backlog of pending connections passed to Listen.
        /// </summary>
        const int ListenQueueSize = 100;
        Socket m_socket = null;

        public IPAddress IpAddress { get; private set; }
        public int Port { get; private set; }
        #endregion

        #region Server overridden
        protected override void OnStarted()
        {
            base.OnStarted();
            Log("OnStarted ipaddress " + IpAddress + " port " + Port);

            Assert.TestStrong(m_socket == null, "Try to start Tcp socket network connection but socket already exist");
            // IPv4 socket, so IpAddress has to be an IPv4 address. IpAddress and Port are only set
            // by Init.
            m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            EndPoint ep = new IPEndPoint(IpAddress, Port);
            m_socket.Bind(ep);
            m_socket.Listen(ListenQueueSize);
            m_socket.BeginAccept(OnConnectionAccepted, m_socket);
        }

        protected override void OnStoped()
        {
            base.OnStoped();
            Log("OnStoped");

            Assert.TestStrong(m_socket != null, "Try to stop Tcp socket network connection but socket is null");
            if (m_socket.Connected)
            {
                m_socket.Disconnect(false);
            }
            m_socket.Close();
            m_socket = null;            
        }
        #endregion

        #region Init
        // ipAddress ex: "127.0.0.1"
        public void Init(string ipAddress, int port)
        {
            // IPAddress.Parse throws FormatException for a string that is not a valid address.
            var ip = IPAddress.Parse(ipAddress);
            Init(ip, port);
        }

        public void Init(IPAddress ip, int port)
        {
            IpAddress = ip;
            Port = port;

            Init();
        }
        #endregion

        #region Clients
        public IPAddress TryGetClientIpAddress(int clientId)
        {
            // Returns IPAddress.None when stopped or when the id is unknown. The cast holds for
            // clients this class accepted, since each one is created as a
            // TcpClientNetworkConnection.
            lock (m_clients)
            {
                if (!IsStarted)
                {
                    return IPAddress.None;
                }

                var client = TryGetClientById(clientId);
                if (client == null)
                {
                    return IPAddress.None;
                }

                return ((TcpClientNetworkConnection)client).IpAddress;
            }
        }
        #endregion

        #region Debug methods
        [Conditional("DEBUG_TCP_SERVER_CONNECTION")]
        void Log(string msg) 
        {
            Logger.Log("TcpServerConnection: " + msg);
        }
        #endregion

        #region Listeners
        // Callback
        // Can be called when in server disconnect state
        void OnConnectionAccepted(IAsyncResult asyncResult)
        {
            Log("OnConnectionAccepted");
            Socket socket = (Socket)asyncResult.AsyncState;
            try
            {
                Socket clientSocket = null;
                lock (m_stopSync)
                {
                    if (!IsStarted)
                    {
                        return;
                    }
                    // EndAccept runs under the lock and only while started, so an accept that
                    // completes after stop is abandoned.
                    clientSocket = socket.EndAccept(asyncResult);
                }

                var clientConnection = new TcpClientNetworkConnection();
                // The client is set up and registered here, outside the lock and before the next
                // accept.
                clientConnection.Init(clientSocket, OnClientConnected);

                lock (m_stopSync)
                {
                    if (!IsStarted)
                    {
                        return;
                    }

                    // Re-arming only after the client is set up keeps a single accept pending.
                    socket.BeginAccept(OnConnectionAccepted, socket);
                }
            }
            catch (SocketException e)
            {
                Logger.LogError("Some shit just happened. " + e);
                Stop();
            }
            catch (Exception e)
            {
                Logger.LogError("Unknown shit just happened. " + e);
                DeInit();
            }
        }
        #endregion
    }
}
