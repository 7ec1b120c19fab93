/*
 * Watches a client connection from Ticker.EventTick using two clocks. The first is a receive
 * deadline of MaxRecieveTime seconds that every received command pushes forward. The second is a
 * probe timer that every CheckPeriod seconds starts an asynchronous check on the connection's
 * ConnectionChecker and allows it MaxCheckTime milliseconds. EventDisconnected is raised when the
 * receive deadline passes, when a probe outlasts its time, or when a probe reports the connection
 * down; raising it does not stop the watcher. m_stopSync orders Stop against Tick and the check
 * callback, so no probe is started or completed after Stop.
 */
#define DEBUG_NETWORK_CONNECTION_CHECKER
using System;
using WelmeTix;
using System.Diagnostics;

namespace TorroRo
{
    class NetworkConnectionChecker
    {
        /// <summary>
        /// The #define at the top of the file keeps calls to this method compiled in; without that
        /// symbol they would be dropped.
        /// </summary>
        [DebuggerStepThrough]
        [Conditional("DEBUG_NETWORK_CONNECTION_CHECKER")]
        static void Log(string msg)
        {
            Logger.Log("NetworkConnectionChecker: " + msg);
        }

        public const int DefaultCheckPeriod = 15; // Seconds
        private const int MaxCheckTime = 100; // Milliseconds
        private const int MaxRecieveTimeBase = 60; // Seconds
        readonly ClientNetworkConnection m_clientConnection = null;

        private object m_stopSync = new object();
        private bool m_isWorking = false;
        private DateTime m_checkTime = DateTime.MinValue;
        private DateTime m_checkRecieveTime = DateTime.MinValue;
        private int m_checkPeriod = 0;

        private bool m_isChecking = false;
        private DateTime m_waitCheckTime = DateTime.MinValue;

        public NetworkConnectionChecker(ClientNetworkConnection clientConnection)
        {
            // m_checkPeriod starts at 0, so this counts as a 15 second increase and shifts the
            // unused MinValue deadlines. Start recomputes both deadlines anyway.
            CheckPeriod = DefaultCheckPeriod;

            Assert.TestStrong(clientConnection != null, "Client connection is null");
            m_clientConnection = clientConnection;
        }

        public void Start()
        {
            Assert.TestStrong(!m_isWorking, "Already started");
            // With the default period, the first probe is due 15 s after Start and the receive
            // deadline is 75 s away.
            m_checkTime = DateTimeEx.UtcNow.AddSeconds(CheckPeriod);
            m_checkRecieveTime = DateTimeEx.UtcNow.AddSeconds(MaxRecieveTime);

            m_clientConnection.EventCmdRecieved += OnConnectionCmdRecieved;
            m_isChecking = false;
            m_isWorking = true;
            Ticker.EventTick += Tick;
        }

        public void Stop()
        {
            if (!m_isWorking)
            {
                return;
            }

            m_isWorking = false;
            m_clientConnection.EventCmdRecieved -= OnConnectionCmdRecieved;
            Ticker.EventTick -= Tick;

            // Cancelling under the lock stops Tick from starting a probe between the flag change
            // and the cancel. It also makes a late OnConnectionChecked return early.
            lock (m_stopSync)
            {
                if (m_isChecking)
                {
                    m_clientConnection.ConnectionChecker.CancelCheck();
                }

                m_isChecking = false;
            }
        }

        public int CheckPeriod
        {
            get { return m_checkPeriod; }
            set 
            {
                // Only an increase moves the pending deadlines. Going from 15 to 20 shifts both 5
                // s later, while a decrease leaves them unchanged and takes effect at the next
                // reschedule.
                int diff = value - m_checkPeriod;
                m_checkPeriod = value;
                
                if (diff > 0)
                {
                    m_checkTime = m_checkTime.AddSeconds(diff);
                    m_checkRecieveTime = m_checkRecieveTime.AddSeconds(diff);
                }
            }
        }

        // MAX_RECIEVE_TIME_BASE + CheckPeriod 
        private int MaxRecieveTime
        {
            // With the default period this is 60 + 15 = 75 seconds.
            get { return MaxRecieveTimeBase + CheckPeriod; }
        }

        #region Callbacks
        public Action EventDisconnected;
        #endregion

        #region Listeners
        void Tick()
        {
            try
            {
                // client logged out or SOMETHING_R_WRONG
                if (DateTimeEx.UtcNow >= m_checkRecieveTime)
                {
                    Logger.LogWarning("Not recieved any data for '" + MaxRecieveTime + "' seconds");

                    if (EventDisconnected != null)
                    {
                        EventDisconnected();
                    }

                    // Restarting the deadline makes this fire once per MaxRecieveTime of silence
                    // instead of on every tick.
                    m_checkRecieveTime = DateTimeEx.UtcNow.AddSeconds(MaxRecieveTime);
                }

                if (m_isChecking)
                {
                    // The pending probe still has time left, so nothing more happens until its 100
                    // ms have passed.
                    if (DateTimeEx.UtcNow < m_waitCheckTime)
                    {
                        return;
                    }

                    Logger.LogWarning("Checking connection and time up");
                    // Clearing the flag and rescheduling treats the overdue probe as a disconnect
                    // and lets a new probe start after CheckPeriod.
                    m_isChecking = false;
                    m_checkTime = DateTimeEx.UtcNow.AddSeconds(CheckPeriod);

                    if (EventDisconnected != null)
                    {
                        EventDisconnected();
                    }

                    // it will be ok if async result will not be recieved.
                    // will recieve it in next ticks
                }

                if (DateTimeEx.UtcNow < m_checkTime)
                {
                    return;
                }

                lock (m_stopSync)
                {
                    // Stop may have run after this tick began. Checking again under the lock
                    // ensures no probe starts after it.
                    if (!m_isWorking)
                    {
                        return;
                    }

                    m_waitCheckTime = DateTimeEx.UtcNow.AddMilliseconds(MaxCheckTime);
                    m_isChecking = true;
                    // The checker is passed as state so the callback can assert that it belongs to
                    // this connection.
                    m_clientConnection.ConnectionChecker.BeginCheck(OnConnectionChecked, m_clientConnection.ConnectionChecker);
                }
            }
            catch (Exception e)
            {
                // The exception becomes the inner exception of one thrown through MainThread.Call,
                // instead of escaping the tick handler.
                MainThread.Call(() => { throw new Exception(string.Empty, e); });
            }
        }

        void OnConnectionChecked(IAsyncResult asyncResult)
        {
            var cChecker = (ConnectionChecker)asyncResult.AsyncState;
            Assert.TestStrong(cChecker == m_clientConnection.ConnectionChecker, "Checker not equals");

            var isDisconnected = false;
            lock (m_stopSync)
            {
                // Results that arrive after Stop are dropped without calling EndCheck.
                if (!m_isWorking)
                {
                    return;
                }

                isDisconnected = !cChecker.EndCheck(asyncResult);
                m_isChecking = false;
            }

            // The next probe is scheduled CheckPeriod after this result, even if the timeout in
            // Tick already rescheduled it.
            m_checkTime = DateTimeEx.UtcNow.AddSeconds(CheckPeriod);

            if (isDisconnected)
            {
                Log("Connection checked and status disconnected");

                if (EventDisconnected != null)
                {
                    EventDisconnected();
                }
            }
        }

        void OnConnectionCmdRecieved(IClientNetworkConnection clientConnection, CmdDesc cmdDesc)
        {
            Assert.TestStrong(m_clientConnection == clientConnection, "Connection not equals");
            // Any received command counts as proof of life and restarts the receive deadline.
            m_checkRecieveTime = DateTimeEx.UtcNow.AddSeconds(MaxRecieveTime);
        }
        #endregion
    }
}
