/*
 * Tests whether a TCP socket is still connected, for the ConnectionChecker base, which supplies a
 * ConnectionCheckerStatus as state. The result is stored on that status, which is then marked
 * complete. Finally the callback registered for it in m_callbacks is invoked.
 */
using System;
using System.Net.Sockets;
using WelmeTix;

namespace TorroRo
{
    class TcpConnectionChecker : ConnectionChecker
    {
        public void Init(Socket socket)
        {
            Assert.TestStrong(socket != null, "Socket is null");
            Assert.TestStrong(m_socket == null, "Already inited");
            m_socket = socket;
        }

        Socket m_socket = null;
        protected override bool IsInited
        {
            get { return m_socket != null; }
        }

        protected override void CheckConnection(object state)
        {
            var status = (ConnectionCheckerStatus)state;

            if (m_socket.Connected)
            {
                // Poll waits up to 1000 microseconds. A readable socket with zero available bytes
                // means the peer closed, giving Result false; pending data or a non-readable
                // socket gives true.
                var isConnectedPoll = m_socket.Poll(1000, SelectMode.SelectRead);
                var isAvailableData = (m_socket.Available == 0);
                status.Result = !(isConnectedPoll && isAvailableData);
            }
            else
            {
                status.Result = false;
            }

            status.IsCompleted = true;

            AsyncCallback callback = null;
            lock (m_callbacks)
            {
                callback = m_callbacks[status];
            }
            callback(status);
        }
    }
}
