/*
 * Drives the client login flow: a TCP connection to a master server, account registration or
 * authentication there, then a second TCP connection to the game host the master server names.
 * Start opens the master connection. Its connect callback sends a register command when no account
 * is saved, or an auth command otherwise, and the register answer chains into auth. A successful
 * auth answer stores a SessionInfo and opens the host connection, and the host answer finishes the
 * handshake and drops the master connection. Most handlers change flags and connections under
 * DdMonitor.Lock on m_connectionSync, raise public events after leaving that block, and OnTick
 * enforces one shared connect deadline.
 */
#define DEBUG_MULTIPLAYER_MANAGER

using System;
using System.Diagnostics;
using System.Text;
using System.Net;
using System.Net.Sockets;
using WelmeTix;
using GalveDor;
using TorroRo;
using UnityEngine;

public class MultiplayerManager
{
    public static readonly string ServerUrl = ServerAddress.Host("203.0.113.10");

    /// <summary>
    /// Seconds allowed for a connect attempt; each Init method sets m_connectToServerEndTime to
    /// UtcNow plus 30 s.
    /// </summary>
    private const int MaxConnectToServerTime = 30;
    /// <summary>
    /// The connecting flag is set by InitMasterServerConnection, the connected flag by
    /// OnConnectedToMasterServer, and DeinitMasterServerConnection clears both.
    /// </summary>
    private bool m_isConnectingToMasterServer;
    private bool m_isConnectedToMasterServer;

    /// <summary>
    /// Same pattern for the host connection, driven by InitHostConnection, OnConnectedToHost and
    /// DeinitHostConnection.
    /// </summary>
    private bool m_isConnectingToHost;
    private bool m_isConnectedToHost;
    /// <summary>
    /// Set only after the host answers the connect-client command; IsConnectedToHost reports this
    /// flag rather than m_isConnectedToHost.
    /// </summary>
    private bool m_isAuthedOnHost;

    private readonly object m_connectionSync = new object();
    private IClientNetworkConnection m_masterServerConnection;
    private IClientNetworkConnection m_hostConnection;
    /// <summary>
    /// One deadline for both connections, so opening the host connection overwrites the master
    /// deadline; Stop resets it to MinValue.
    /// </summary>
    private DateTime m_connectToServerEndTime = DateTime.MinValue;

    public SessionInfo Session { get; private set; }
    public bool IsStarted { get; private set; }
    public bool IsConnectedToHost { get { return m_isAuthedOnHost; } }

    public event Action EventConnectedToMasterServer = delegate { };
    public event Action EventConnectionToMasterServerFailed = delegate { };
    public event Action EventDisconnectedFromMasterServer = delegate { };

    public event Action EventAccountRegistered = delegate { };

    public event Action EventAccountAuthenticated = delegate { };
    public event Action EventAccountAuthenticateFailed = delegate { };

    public event Action EventNoFreeHosts = delegate { };

    public event Action EventConnectedToHost = delegate { };
    public event Action EventConnectionToHostFailed = delegate { };
    public event Action EventDisconnectedFromHost = delegate { };

    [Conditional("DEBUG_MULTIPLAYER_MANAGER")] [DebuggerStepThrough] public static void Log(string msg) { }

    public static readonly Version BuildVersion = new Version(1, 0, 8);
    public static readonly int BundleVersion = 11;

    /// <summary>
    /// IsStarted is set before InitMasterServerConnection, because every connection callback
    /// returns early while it is false.
    /// </summary>
    public void Start()
    {
        m_isConnectingToHost = false;
        m_isConnectedToHost = false;

        m_isAuthedOnHost = false;
        m_hostConnection = null;

        CmdDisconnect.EventExecute += OnCmdDisconnected;

        IsStarted = true;
        InitMasterServerConnection();

        Ticker.EventTick += OnTick;
    }

    /// <summary>
    /// IsStarted is cleared first, so callbacks that arrive later return without touching state.
    /// Every answer handler is unsubscribed here, even those not currently attached.
    /// </summary>
    public void Stop()
    {
        using (DdMonitor.Lock(m_connectionSync))
        {
            IsStarted = false;

            Ticker.EventTick -= OnTick;

            CmdAuthAccountAnswer.EventExecute -= OnAuthAccountAnswer;
            CmdRegisterAccountAnswer.EventExecute -= OnRegisterAccountAnswer;
            CmdConnectClientToHostAnswer.EventExecute -= OnConnectClientToHostAnswer;
            CmdDisconnect.EventExecute -= OnCmdDisconnected;

            m_connectToServerEndTime = DateTime.MinValue;

            // The Deinit methods dereference their connection field, which is null after teardown,
            // so each is called only when its flags show a pending or open connection.
            if (m_isConnectingToMasterServer || m_isConnectedToMasterServer) { DeinitMasterServerConnection(); }

            if (m_isConnectingToHost || m_isConnectedToHost) { DeinitHostConnection(); }

            Session = null;
        }
    }

    /// <summary>
    /// Returns false instead of sending when stopped or not TCP-connected to the host. It does not
    /// require m_isAuthedOnHost, which lets OnConnectedToHost send the handshake command through
    /// this method.
    /// </summary>
    public bool Send(CmdDesc desc)
    {
        using (DdMonitor.Lock(m_connectionSync))
        {
            if (!IsStarted) { return false; }
            if (!m_isConnectedToHost) { return false; }

            m_hostConnection.Send(desc);

            return true;
        }
    }

    /// <summary>
    /// Flags are set before Init, since OnConnectedToMasterServer ignores the callback unless
    /// m_isConnectingToMasterServer is already true; the port is fixed at 25010.
    /// </summary>
    private void InitMasterServerConnection()
    {
        m_connectToServerEndTime = DateTimeEx.UtcNow.AddSeconds(MaxConnectToServerTime);

        m_masterServerConnection = new TcpClientNetworkConnection();

        m_masterServerConnection.EventClientConnected += OnConnectedToMasterServer;
        m_masterServerConnection.EventClientConnectFailed += OnFailedToConnectToMasterServer;
        m_masterServerConnection.EventClientDisconnected += OnDisconnectedFromMasterServer;

        m_isConnectedToMasterServer = false;
        m_isConnectingToMasterServer = true;

        m_masterServerConnection.Init(ServerUrl, 25010);
    }

    /// <summary>
    /// Restarts the shared deadline and clears m_isAuthedOnHost, so every new host connection needs
    /// a fresh handshake; it also hooks command sent and received callbacks.
    /// </summary>
    private void InitHostConnection(string address, int port)
    {
        m_connectToServerEndTime = DateTimeEx.UtcNow.AddSeconds(MaxConnectToServerTime);

        m_hostConnection = new TcpClientNetworkConnection();

        m_hostConnection.EventClientConnected += OnConnectedToHost;
        m_hostConnection.EventClientConnectFailed += OnFailedToConnectToHost;
        m_hostConnection.EventClientDisconnected += OnDisconnectedFromHost;
        m_hostConnection.EventCmdSent += OnCmdSentToHost;
        m_hostConnection.EventCmdRecieved += OnCmdRecivedFromHost;

        m_isConnectingToHost = true;
        m_isConnectedToHost = false;

        m_isAuthedOnHost = false;

        m_hostConnection.Init(address, port);
    }

    /// <summary>
    /// Callbacks are unhooked before DeInit, so a disconnect raised during DeInit does not reach
    /// OnDisconnectedFromMasterServer; then the reference is dropped and both flags are cleared.
    /// </summary>
    private void DeinitMasterServerConnection()
    {
        m_masterServerConnection.EventClientDisconnected -= OnDisconnectedFromMasterServer;
        m_masterServerConnection.EventClientConnectFailed -= OnFailedToConnectToMasterServer;
        m_masterServerConnection.EventClientConnected -= OnConnectedToMasterServer;

        m_masterServerConnection.DeInit();

        m_masterServerConnection = null;

        m_isConnectingToMasterServer = false;
        m_isConnectedToMasterServer = false;
    }

    private void DeinitHostConnection()
    {
        m_hostConnection.EventCmdRecieved -= OnCmdRecivedFromHost;
        m_hostConnection.EventCmdSent -= OnCmdSentToHost;
        m_hostConnection.EventClientConnected -= OnConnectedToHost;
        m_hostConnection.EventClientConnectFailed -= OnFailedToConnectToHost;
        m_hostConnection.EventClientDisconnected -= OnDisconnectedFromHost;

        m_hostConnection.DeInit();

        m_hostConnection = null;

        m_isConnectingToHost = false;
        m_isConnectedToHost = false;

        m_isAuthedOnHost = false;
    }

    /// <summary>
    /// Times out a pending connect: once UtcNow passes the deadline, each connection still in its
    /// connecting state is torn down and its failure event raised.
    /// </summary>
    private void OnTick()
    {
        if (m_isConnectingToMasterServer || m_isConnectingToHost)
        {
            if (DateTimeEx.UtcNow > m_connectToServerEndTime)
            {
                // Flags are captured before teardown because the Deinit methods clear them; with
                // only the host connecting, just EventConnectionToHostFailed fires.
                bool failConnectToMasterServer = m_isConnectingToMasterServer;
                bool failConnectToHost = m_isConnectingToHost;

                using (DdMonitor.Lock(m_connectionSync))
                {
                    if (!IsStarted) { return; }

                    if (m_isConnectingToMasterServer) { DeinitMasterServerConnection(); }

                    if (m_isConnectingToHost) { DeinitHostConnection(); }
                }

                if (failConnectToMasterServer) { EventConnectionToMasterServerFailed.SafeInvoke(); }

                if (failConnectToHost) { EventConnectionToHostFailed.SafeInvoke(); }
            }
        }
    }

    /// <summary>
    /// A disconnect command tears down the master connection only if connected, and the host
    /// connection if pending or connected; no events are raised.
    /// </summary>
    private void OnCmdDisconnected(CmdDisconnectDesc desc)
    {
        using (DdMonitor.Lock(m_connectionSync))
        {
            if (!IsStarted) { return; }

            if (m_isConnectedToMasterServer) { DeinitMasterServerConnection(); }

            if (m_isConnectingToHost || m_isConnectedToHost) { DeinitHostConnection(); }
        }
    }

    /// <summary>
    /// An empty saved account name selects registration, otherwise the stored name and password
    /// hash are sent for auth. Each answer handler is subscribed before its command is sent.
    /// </summary>
    private void OnConnectedToMasterServer(IClientNetworkConnection clientConnection)
    {
        using (DdMonitor.Lock(m_connectionSync))
        {
            if (!IsStarted) { return; }
            // Ignores a connect that arrives after the connecting flag was already cleared.
            if (!m_isConnectingToMasterServer) { return; }

            m_isConnectingToMasterServer = false;
            m_isConnectedToMasterServer = true;
        }

        EventConnectedToMasterServer.SafeInvoke();

        if (Profile.Instance.AccountSettings.AccountName == string.Empty)
        {
            CmdRegisterAccountAnswer.EventExecute += OnRegisterAccountAnswer;

            var cmd = CommandsCacher.GetDesc<CmdRegisterAccountDesc>();

            using (DdMonitor.Lock(m_connectionSync))
            {
                if (!IsStarted) { return; }

                m_masterServerConnection.Send(cmd);
            }
        }
        else
        {
            CmdAuthAccountAnswer.EventExecute += OnAuthAccountAnswer;

            var cmd = CommandsCacher.GetDesc<CmdAuthAccountDesc>();
            cmd.UserName = Profile.Instance.AccountSettings.AccountName;
            cmd.PassHash = Profile.Instance.AccountSettings.AccountPasswordHash;

            using (DdMonitor.Lock(m_connectionSync))
            {
                if (!IsStarted) { return; }

                m_masterServerConnection.Send(cmd);
            }
        }
    }

    /// <summary>
    /// Ignored unless the master connection is still pending; otherwise it tears it down and
    /// reports failure.
    /// </summary>
    private void OnFailedToConnectToMasterServer(IClientNetworkConnection clientConnection)
    {
        using (DdMonitor.Lock(m_connectionSync))
        {
            if (!IsStarted) { return; }
            if (!m_isConnectingToMasterServer) { return; }

            DeinitMasterServerConnection();
        }

        EventConnectionToMasterServerFailed.SafeInvoke();
    }

    /// <summary>
    /// Losing the master server also drops any host connection, even one already established.
    /// </summary>
    private void OnDisconnectedFromMasterServer(IClientNetworkConnection clientConnection)
    {
        using (DdMonitor.Lock(m_connectionSync))
        {
            if (!IsStarted) { return; }

            DeinitMasterServerConnection();

            if (m_isConnectingToHost || m_isConnectedToHost) { DeinitHostConnection(); }
        }

        EventDisconnectedFromMasterServer.SafeInvoke();
    }

    /// <summary>
    /// Unsubscribes first so it handles one answer. Only a hex string of Crypter.GetHash over the
    /// UTF-8 password bytes is kept. Name and hash are saved through MainThread.Call, while the
    /// auth command with the same pair is sent without waiting for that save.
    /// </summary>
    private void OnRegisterAccountAnswer(CmdRegisterAccountAnswerDesc desc)
    {
        CmdRegisterAccountAnswer.EventExecute -= OnRegisterAccountAnswer;

        byte[] plainBytes = Encoding.UTF8.GetBytes(desc.Password);
        string passCache = Crypter.GetHash(plainBytes).ToHexString();

        MainThread.Call(() =>
        {
            Profile.Instance.AccountSettings.AccountName = desc.UserName;
            Profile.Instance.AccountSettings.AccountPasswordHash = passCache;
            Profile.Instance.Save();
        });

        EventAccountRegistered.SafeInvoke();

        CmdAuthAccountAnswer.EventExecute += OnAuthAccountAnswer;

        var cmd = CommandsCacher.GetDesc<CmdAuthAccountDesc>();
        cmd.UserName = desc.UserName;
        cmd.PassHash = passCache;

        using (DdMonitor.Lock(m_connectionSync))
        {
            if (!IsStarted) { return; }

            m_masterServerConnection.Send(cmd);
        }
    }

    /// <summary>
    /// Three outcomes: failed login raises EventAccountAuthenticateFailed; a host address equal to
    /// IPAddress.None raises EventNoFreeHosts; otherwise a session is built from the player id and
    /// token and the host connection opened. The master connection stays open meanwhile.
    /// </summary>
    private void OnAuthAccountAnswer(CmdAuthAccountAnswerDesc desc)
    {
        CmdAuthAccountAnswer.EventExecute -= OnAuthAccountAnswer;

        if (desc.IsLoggined) { EventAccountAuthenticated.SafeInvoke(); }
        else { EventAccountAuthenticateFailed.SafeInvoke(); return; }

        if (desc.HostAddress.Equals(IPAddress.None)) { EventNoFreeHosts.SafeInvoke(); return; }

        using (DdMonitor.Lock(m_connectionSync))
        {
            if (!IsStarted) { return; }

            Session = new SessionInfo(desc.PlayerId, desc.AuthToken);
            InitHostConnection(desc.HostAddress.ToString(), desc.HostPort);
        }
    }

    /// <summary>
    /// Only the TCP step is done here. The player id and token from Session go out through Send,
    /// which passes now that m_isConnectedToHost is true. IsConnectedToHost stays false until
    /// OnConnectClientToHostAnswer.
    /// </summary>
    private void OnConnectedToHost(IClientNetworkConnection clientConnection)
    {
        using (DdMonitor.Lock(m_connectionSync))
        {
            if (!IsStarted) { return; }
            if (!m_isConnectingToHost) { return; }

            m_isConnectingToHost = false;
            m_isConnectedToHost = true;
        }

        EventConnectedToHost.SafeInvoke();

        CmdConnectClientToHostAnswer.EventExecute += OnConnectClientToHostAnswer;

        var cmd = CommandsCacher.GetDesc<CmdConnectClientToHostDesc>();
        cmd.PlayerId = Session.PlayerId;
        cmd.ClientToken = Session.AuthToken;
        Send(cmd);
    }

    /// <summary>
    /// Unlike the master-server handler, this tears down the host connection whether or not a
    /// connect was still pending.
    /// </summary>
    private void OnFailedToConnectToHost(IClientNetworkConnection clientConnection)
    {
        using (DdMonitor.Lock(m_connectionSync))
        {
            if (!IsStarted) { return; }

            DeinitHostConnection();
        }

        EventConnectionToHostFailed.SafeInvoke();
    }

    /// <summary>
    /// Losing the host also closes the master connection if connected, leaving neither open.
    /// </summary>
    private void OnDisconnectedFromHost(IClientNetworkConnection clientConnection)
    {
        using (DdMonitor.Lock(m_connectionSync))
        {
            if (!IsStarted) { return; }

            if (m_isConnectedToMasterServer) { DeinitMasterServerConnection(); }

            DeinitHostConnection();
        }

        EventDisconnectedFromHost.SafeInvoke();
    }

    private void OnCmdSentToHost(IClientNetworkConnection connection, CmdDesc desc)
    {
        
    }

    private void OnCmdRecivedFromHost(IClientNetworkConnection connection, CmdDesc desc)
    {

    }

    /// <summary>
    /// Final handshake step: stores the sex reported by the host, closes the master connection, and
    /// sets m_isAuthedOnHost so IsConnectedToHost turns true.
    /// </summary>
    private void OnConnectClientToHostAnswer(CmdConnectClientToHostAnswerDesc desc)
    {
        CmdConnectClientToHostAnswer.EventExecute -= OnConnectClientToHostAnswer;
        using (DdMonitor.Lock(m_connectionSync))
        {
            if (!IsStarted) { return; }

            Session.Sex = desc.Sex;
            DeinitMasterServerConnection();
        }
        m_isAuthedOnHost = true;
    }
}
