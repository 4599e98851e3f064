using System;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// The connection to the game's account server (Options.MasterServerIp: "host" for port PORT, or "host:port"). The main menu starts it with connect();
/// it connects in the background, then ServerInstream reads the server's packets on its own thread.
/// </summary>
public static class NightNodeServerConnection
{
    /// <summary>
    /// The account server's port.
    /// </summary>
    public const int PORT = 7450;

    private const int CONNECT_TIMEOUT_MS = 5000;
    private const int CONNECT_WAIT_MS = 500;

    private static readonly object m_lock = new object();
    private static TcpClient m_tcpClient;
    private static ServerInstream m_instream;
    private static ServerOutstream m_outstream;
    private static bool m_isConnected;
    private static bool m_isConnecting;

    /// <summary>
    /// Starts connecting to the account server in the background, unless connected or connecting already.
    /// </summary>
    public static void connect()
    {
        lock (m_lock)
        {
            if (m_isConnected || m_isConnecting)
            {
                return;
            }
            m_isConnecting = true;
            m_tcpClient = new TcpClient();
        }
        TcpClient tcpClient = m_tcpClient;
        string[] address = Options.MasterServerIp.Split(':');
        Thread thread = new Thread(() => connectToServer(tcpClient, address[0], address.Length > 1 ? address[1] : PORT.ToString()));
        thread.IsBackground = true;
        thread.Start();
        // a near server is connected before the menu's first frame; a far or missing one does not hold the menu up
        thread.Join(CONNECT_WAIT_MS);
    }

    private static void connectToServer(TcpClient a_tcpClient, string a_host, string a_port)
    {
        try
        {
            if (!a_tcpClient.ConnectAsync(a_host, int.Parse(a_port)).Wait(CONNECT_TIMEOUT_MS))
            {
                throw new TimeoutException("no answer");
            }
        }
        catch (Exception e)
        {
            Debug.Log("Could not connect to the account server " + a_host + ": " + e.GetBaseException().Message);
            a_tcpClient.Close();
            lock (m_lock)
            {
                if (m_tcpClient == a_tcpClient)
                {
                    m_isConnecting = false;
                }
            }
            return;
        }

        // Other threads wait in getIsConnected() until both streams exist (the streams ask it themselves).
        lock (m_lock)
        {
            if (m_tcpClient != a_tcpClient || !m_isConnecting)
            {
                a_tcpClient.Close();
                return;
            }
            m_isConnected = true;
            m_isConnecting = false;
            m_outstream = new ServerOutstream(a_tcpClient);
            m_instream = new ServerInstream(a_tcpClient);
            m_instream.connectedToServer();
        }
    }

    /// <summary>
    /// Whether the connection to the account server is open.
    /// </summary>
    public static bool getIsConnected()
    {
        lock (m_lock)
        {
            return m_isConnected;
        }
    }

    /// <summary>
    /// Whether a connection attempt is under way.
    /// </summary>
    public static bool getIsConnectingToServer()
    {
        lock (m_lock)
        {
            return m_isConnecting;
        }
    }

    /// <summary>
    /// Gives up the connection attempt under way.
    /// </summary>
    public static void cancelConnect()
    {
        lock (m_lock)
        {
            if (m_isConnecting)
            {
                m_isConnecting = false;
                m_tcpClient.Close();
            }
        }
    }

    /// <summary>
    /// Returns the reader of the server's packets (null before the first connection).
    /// </summary>
    public static ServerInstream getInstream()
    {
        return m_instream;
    }

    /// <summary>
    /// Returns the writer of the packets to the server (null before the first connection).
    /// </summary>
    public static ServerOutstream getOutstream()
    {
        return m_outstream;
    }

    /// <summary>
    /// Asks the server to log the user in (LoginResponse).
    /// </summary>
    public static void login(string a_userName, string a_password)
    {
        if (m_outstream != null)
        {
            m_outstream.getUserOutstream().login(a_userName, a_password);
        }
    }

    /// <summary>
    /// Asks the server to create an account (RegisterResponse).
    /// </summary>
    public static void register(string a_userName, string a_password, string a_email)
    {
        if (m_outstream != null)
        {
            m_outstream.getUserOutstream().register(a_userName, a_password, a_email);
        }
    }

    /// <summary>
    /// Asks the server to set a new password for the logged in user (UpdatePassResponse).
    /// </summary>
    public static void updatePassword(string a_userName, string a_password)
    {
        if (m_outstream != null)
        {
            m_outstream.getUserOutstream().updatePassword(a_userName, a_password);
        }
    }

    /// <summary>
    /// Leaves the server. Called by the game on quit, and by ServerInstream when the server's Disconnect arrives:
    /// the first call asks the server to end the connection. The socket is left to the server to close, since the
    /// reading thread still reads the server's last packet.
    /// </summary>
    public static void disconnect()
    {
        lock (m_lock)
        {
            if (!m_isConnected)
            {
                return;
            }
            try
            {
                m_outstream.disconnectRequest();
            }
            catch (Exception e)
            {
                Debug.Log("Account server connection already lost: " + e.Message);
            }
            m_isConnected = false;
        }
    }
}
