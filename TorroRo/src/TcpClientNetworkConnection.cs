/*
 * Connects a client over TCP in two stages: an abstract base resolves the host name
 * asynchronously, then the TCP class opens an IPv4 socket, connects and loops receiving. On the
 * outgoing path, Init leads to the resolver, then OnHostIpAddressResolved, BeginConnect and
 * OnConnectedToHost, which reports success or failure and starts receiving. A server-accepted
 * socket goes straight to the established state. Each receive hands the shared buffer to
 * OnDataRecieved and then starts the next receive; a zero-byte read, a receive error or rejected
 * data ends in OnConnectionStopped. Every socket callback takes m_stopSync and checks IsStarted
 * first, so callbacks that arrive after DeInit do nothing.
 */
using System;
using System.Net;
using System.Net.Sockets;
using WelmeTix;
using System.Diagnostics;

namespace TorroRo
{
    public abstract class BSocketClientNetworkConnection : ClientNetworkConnection
    {
        readonly IpAddressResolver m_resolver = new IpAddressResolver();
        public IPAddress HostIpAddress { get; private set; }
        public bool IsHostIpAddressReady { get; private set; }

        /// <summary>
        /// Sealed, so every subclass goes through resolution. The connect continues in
        /// OnHostIpAddressResolved when the resolver calls back.
        /// </summary>
        public sealed override void Init(string address, int port)
        {
            base.Init(address, port);
            m_resolver.ResolveIPAddress(address, OnHostIpAddressResolved);
        }

        public override void DeInit()
        {
            base.DeInit();

            // Stopping the resolver under m_stopSync orders it against the resolution callback,
            // which takes the same lock and checks IsStarted.
            lock (m_stopSync)
            {
                m_resolver.Stop();
            }

            IsHostIpAddressReady = false;
            HostIpAddress = null;
        }

        void OnHostIpAddressResolved(IPAddress ipAddress)
        {
            lock (m_stopSync)
            {
                if (!IsStarted)
                {
                    return;
                }

                // The address and the ready flag are set before the derived hook runs, and the
                // hook runs while m_stopSync is held.
                HostIpAddress = ipAddress;
                IsHostIpAddressReady = true;
                OnHostIpAddressResolved();
            }
        }

        protected abstract void OnHostIpAddressResolved();
    }

    public class TcpClientNetworkConnection : BSocketClientNetworkConnection
    {
        #region Fields
        readonly TcpConnectionChecker m_connectionChecker = new TcpConnectionChecker();
        /// <summary>
        /// One buffer serves every receive. Only one receive is pending at a time, and the next
        /// BeginReceive overwrites the buffer once OnDataRecieved has returned.
        /// </summary>
        readonly byte[] m_recieveBuffer = new byte[4096];

        Socket m_socket = null;
        Socket Socket 
        { 
            get { return m_socket; } 
            set
            {
                // Setting the socket also refreshes m_ipAddress. Null gives IPAddress.None, a
                // socket with a null RemoteEndPoint gives Loopback, and otherwise the remote
                // address is stored.
                m_socket = value;
                if (value == null)
                {
                    m_ipAddress = IPAddress.None;
                }
                else
                {
                    var ep = (IPEndPoint)m_socket.RemoteEndPoint;
                    m_ipAddress = (ep == null) ? IPAddress.Loopback : ep.Address;
                }
            }
        }

        IPAddress m_ipAddress = IPAddress.None;
        public IPAddress IpAddress { get { return m_ipAddress; } }
        public override ConnectionChecker ConnectionChecker { get { return m_connectionChecker; } }
        #endregion

        #region Init
        public override void DeInit()
        {
            // Teardown runs entirely under m_stopSync, after the base DeInit. Disconnect errors
            // are ignored, and clearing Socket resets IpAddress to None.
            lock (m_stopSync)
            {
                base.DeInit();
                if (Socket != null)
                {
                    if (Socket.Connected)
                    {
                        try
                        {
                            Socket.Disconnect(false);
                        }
                        catch { } // closing connection silent
                    }
                    Socket.Close();
                    Socket = null;
                }
            }
        }

        /// <summary>
        /// Used for server-accepted sockets, which are already connected, so the connect step is
        /// skipped; receiving starts once the server has registered the client.
        /// </summary>
        internal void Init(Socket clientSocket, Action<ClientNetworkConnection> register)
        {
            // Init(true) asserts that no socket is attached yet, so this overload runs once per
            // fresh object.
            Init(true);
            Socket = clientSocket;

            OnConnectionEstablished();
            // The client's id, handler and events are set before its first command can arrive.
            register(this);
            Socket.BeginReceive(m_recieveBuffer, 0, m_recieveBuffer.Length, SocketFlags.None, OnRecieved, Socket);
        }
        #endregion

        #region BSocketClientNetworkConnection overriden
        protected override void Send(byte[] data, int offset, int length)
        {
            // The buffer is passed as state so OnSentCompleted can hand the same array to
            // OnDataSent.
            Socket.BeginSend(data, offset, length, SocketFlags.None, OnSentCompleted, data);
        }

        protected override void Init(bool isFromServer)
        {
            base.Init(isFromServer);
            Assert.TestStrong(Socket == null, "Init Tcp client but socket already exist");
        }

        protected override void OnHostIpAddressResolved()
        {
            EndPoint ep = new IPEndPoint(HostIpAddress, HostPort);
            // The socket is IPv4, so the resolved HostIpAddress has to be an IPv4 address.
            Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            Socket.BeginConnect(ep, OnConnectedToHost, Socket);
        }

        protected override void OnConnectionEstablished()
        {
            // The checker gets the socket before the base handling runs. Its Init asserts that
            // this happens only once per checker.
            m_connectionChecker.Init(Socket);
            base.OnConnectionEstablished();
        }
        #endregion

        #region Debug methods
        /// <summary>
        /// Calls to this method are compiled only when DEBUG_TCP_CLIENT_CONNECTION is defined for
        /// the build; this file does not define it.
        /// </summary>
        [Conditional("DEBUG_TCP_CLIENT_CONNECTION")]
        void Log(string msg)
        {
            Logger.Log("TcpClientConnection: " + msg);
        }
        #endregion

        #region Listeners
        // Callback
        void OnConnectedToHost(IAsyncResult asyncResult)
        {
            try
            {
                var socket = (Socket)asyncResult.AsyncState;
                var isSuccessful = true;
                lock (m_stopSync)
                {
                    if (!IsStarted)
                    {
                        return;
                    }

                    // EndConnect runs under the lock, after the IsStarted check. A SocketException
                    // becomes a failed connect, while any other exception is logged and rethrown
                    // to the outer handler.
                    Assert.TestStrong(socket == Socket, "Socket not equals");
                    try
                    {
                        socket.EndConnect(asyncResult);
                    }
                    catch (SocketException e)
                    {
                        Logger.LogWarning("Unable to connect to '" + HostIpAddress + "'. Error '" + e + "'");
                        isSuccessful = false;
                    }
                    catch (Exception e)
                    {
                        Logger.LogError("'. Error '" + e + "'");
                        throw;
                    }
                }

                // The success or failure handler runs outside the lock.
                if (isSuccessful)
                {
                    OnConnectionEstablished();
                }
                else
                {
                    OnConnectionFailed();
                }

                lock (m_stopSync)
                {
                    if (!IsStarted)
                    {
                        return;
                    }

                    Socket.BeginReceive(m_recieveBuffer, 0, m_recieveBuffer.Length, SocketFlags.None, OnRecieved, Socket);
                }
            }
            catch (Exception e)
            {
                MainThread.Call(() => { throw new Exception(string.Empty, e); });
            }
        }

        void OnRecieved(IAsyncResult asyncResult)
        {
            try
            {
                var socket = (Socket)asyncResult.AsyncState;
                var recievedCount = 0;
                lock (m_stopSync)
                {
                    if (!IsStarted)
                    {
                        return;
                    }

                    Assert.TestStrong((Socket == socket), "Sockets not equals");
                    try
                    {
                        // A failed EndReceive is treated as 0 bytes, the same as the peer closing
                        // the connection.
                        recievedCount = socket.EndReceive(asyncResult);
                    }
                    catch (Exception e)
                    {
                        Logger.LogWarning("Error on end recieve:" + Environment.NewLine + e);
                        recievedCount = 0;
                    }
                }

                // On a TCP stream, a read of 0 bytes means the remote side has shut down its
                // sending.
                if (recievedCount == 0)
                {
                    OnConnectionStopped();
                    return;
                }

                var isSuccessful = true;
                var isOk = OnDataRecieved(m_recieveBuffer, recievedCount);
                // When OnDataRecieved rejects the data, the connection is stopped and no further
                // receive is started.
                if (!isOk)
                {
                    OnConnectionStopped();
                    return;
                }

                lock (m_stopSync)
                {
                    if (!IsStarted)
                    {
                        return;
                    }

                    try
                    {
                        // The next receive is started only while still started. If starting it
                        // throws, the connection is stopped outside the lock.
                        socket.BeginReceive(m_recieveBuffer, 0, m_recieveBuffer.Length, SocketFlags.None, OnRecieved, socket);
                    }
                    catch (Exception e)
                    {
                        Logger.LogWarning("Error on begin recieve:" + Environment.NewLine + e);
                        isSuccessful = false;
                    }
                }

                if (!isSuccessful)
                {
                    OnConnectionStopped();
                    return;
                }
            }
            catch (Exception e)
            {
                // Unexpected errors leave this socket callback by being rethrown through
                // MainThread.Call, wrapped as an inner exception.
                MainThread.Call(() => { throw new Exception(string.Empty, e); });
            }
        }

        void OnSentCompleted(IAsyncResult asyncResult)
        {
            try
            {
                lock (m_stopSync)
                {
                    if (!IsStarted)
                    {
                        return;
                    }

                    var buffer = (byte[])asyncResult.AsyncState;
                    // EndSend runs under the lock and only while started. The sent byte count is
                    // passed on together with the original buffer.
                    var sentCount = Socket.EndSend(asyncResult);
                    Assert.TestStrong(sentCount > 0, "Sent 0 bytes");
                    OnDataSent(buffer, sentCount);
                }
            }
            catch (Exception e)
            {
                MainThread.Call(() => { throw new Exception(string.Empty, e); });
            }
        }
        #endregion
    }

}
