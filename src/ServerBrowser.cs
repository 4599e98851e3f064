using System.Net.Sockets;
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Lists Photon rooms and joins one by name.
/// </summary>
public class ServerBrowser : MenuForm
{
    public const string ROOM_PROPERTY_GAME_MODE = "gameMode";

    private HostData[] m_hostedServers;
    
    private float m_lookupDelay = 2.0f;
    private float m_lookupCooldown;

    private Rect m_buttonRect;

    private LabeledTextField m_serverNameLTField;
    private string m_serverName;

    private RoomInfo[] m_roomList = new RoomInfo[0];

    protected override void Awake()
    {
        base.Awake();
        //Server name field.
        m_serverNameLTField = new GameObject().AddComponent<LabeledTextField>();
        m_serverNameLTField.LabelText = "Server Name";
        m_serverNameLTField.Outlined = true;
    }

    private void OnDestroy()
    {

    }

    private void OnEnable()
    {

    }

    /// <summary>
    /// Renders GUI.
    /// </summary>
    public override void showGui()
    {
        //Background box for the form.
        GUI.Box(m_bounds, string.Empty);

        //Set initial position and width/height for all controls.
        Rect rect = m_bounds;
        rect.x += 5;
        rect.y += 5;
        // Widths shrink from a quarter of the form, to an eighth for the buttons, then back to
        // half for the room rows. An 800-wide form gives 200, 100 and 400.
        rect.width /= 4;
        rect.height = 30;

        //Server name
        m_serverNameLTField.setDimensions(rect);
        rect.y += 35;
        m_serverName = m_serverNameLTField.getText();

        rect.width /= 2;

        //Performs the actual connection attempt.
        if (GUI.Button(rect, "Connect"))
        {
            PhotonNetwork.JoinRoom(m_serverName);
        }
        rect.y += 50;

        //Makes sure we can't spam the lookup and overload the server.
        if (Time.time < m_lookupCooldown)
        {
            GUI.enabled = false;
        }
        if (GUI.Button(rect, "Search for Games"))
        {
            // The list is a snapshot taken when the button is clicked. It is not refreshed on
            // later passes.
            m_roomList = PhotonNetwork.GetRoomList();
            m_lookupCooldown = Time.time + m_lookupDelay;
        }
        GUI.enabled = true;
        rect.y += 50;

        rect.width *= 4;

        StringBuilder sb = new StringBuilder();

        foreach (RoomInfo roomInfo in m_roomList)
        {
            // Closed rooms get no row and do not move rect.y.
            if (!roomInfo.open)
            {
                continue;
            }

            sb.Length = 0;
            sb.Append(roomInfo.name);
            sb.Append(" - ");
            sb.Append(roomInfo.playerCount);
            sb.Append(" / ");
            sb.Append(roomInfo.maxPlayers);

            object gameMode;
            if (roomInfo.customProperties.TryGetValue(ROOM_PROPERTY_GAME_MODE, out gameMode))
            {
                sb.Append(" - ");
                try
                {
                    // The unboxing cast throws unless the property is a boxed int, and such rooms
                    // are left out of the list. An int matching neither mode leaves the text
                    // ending in " - ".
                    if ((int)gameMode == (int)GameState.GameMode.DEATH_MATCH)
                    {
                        sb.Append("Deathmatch");
                    }
                    else if ((int)gameMode == (int)GameState.GameMode.ORBITAL_WARFARE)
                    {
                        sb.Append("Orbital Warfare");
                    }
                }
                catch (InvalidCastException)
                {
                    Debug.Log("Room with name \"" + roomInfo.name + "\" has invalid room properties.");
                    continue;
                }
            }

            //Selects the room so it can be joined.
            if (GUI.Button(rect, sb.ToString()))
            {
                // This only fills in the name; joining still requires Connect.
                m_serverName = roomInfo.name;
                m_serverNameLTField.FieldText = roomInfo.name;
            }

            rect.y += rect.height;
        }
    }

    /// <summary>
    /// Send a look up packet to all devices on the network.
    /// </summary>
    private void lookForServersOnLan()
    {
        string magicWord = "j";

        // BlockCopy copies the string's UTF-16 code units, two bytes per char.
        byte[] magicNumber = new byte[magicWord.Length * sizeof(char)];
        Buffer.BlockCopy(magicWord.ToCharArray(), 0, magicNumber, 0, magicNumber.Length);

        string lanIpBase = Network.player.ipAddress;
        // This expects a dotted IPv4 address with at least three parts. It sweeps the last part
        // from 0 to 255, including 0 and 255.
        string[] ipMembers = lanIpBase.Split('.');

        for (int i = 0; i <= 255; ++i)
        {
            string ip = ipMembers[0] + '.' + ipMembers[1] + '.' + ipMembers[2] + '.' + i;

            //Skips the machine that this is running on.
            if (ip.Equals(Network.player.ipAddress))
            {
                continue;
            }

            UdpClient udpClient = new UdpClient();
            udpClient.Send(magicNumber, magicNumber.Length, ip, 1685);
        }

        //Server lookup cooldown.
        m_lookupCooldown = Time.time + m_lookupDelay;
    }

    /// <summary>
    /// Clearing these creators first lets entering a server start from fresh instances.
    /// </summary>
    public void OnConnectedToServer()
    {
        //Clears out all the weapon instances we have so when we enter a server we can restock.
        WeaponCreator.getInstance().clearWeapons();
        ProjectileCreator.getInstance().clearProjectiles();
        UtilityCreator.getInstance().clearUtilities();
    }

    /// <summary>
    /// Returns position and dimension of the menu.
    /// </summary>
    /// <returns></returns>
    public Rect getRect()
    {
        return m_bounds;
    }

    /// <summary>
    /// Sets position and dimension of the menu.
    /// </summary>
    /// <param name="a_rect"></param>
    public void setRect(Rect a_rect)
    {
        // The button rect is inset 5 from the top-left corner and is fixed at 150x40.
        m_bounds = a_rect;
        m_buttonRect = a_rect;
        m_buttonRect.x += 5;
        m_buttonRect.y += 5;
        m_buttonRect.width = 150;
        m_buttonRect.height = 40;
    }

    /// <summary>
    /// Handles client disconnect error.
    /// </summary>
    /// <param name="a_nce">NetworkConnectionError to determine why we weren't able to connect.</param>
    private void OnFailedToConnect(NetworkConnectionError a_nce)
    {
        // Only a wrong password produces a message; other errors set nothing.
        if (a_nce == NetworkConnectionError.InvalidPassword)
        {
            m_mainMenu.WaitMessage = "Invalid Password";
        }
    }

    /// <summary>
    /// Wraps a Steam lobby id. The ulong constructor casts the raw value to CSteamID.
    /// </summary>
    public class SteamLobby
    {
        public SteamLobby(Steamworks.CSteamID a_lobbyId)
        {
            LobbyID = a_lobbyId;
        }

        public SteamLobby(ulong a_lobbyId)
        {
            LobbyID = (Steamworks.CSteamID)a_lobbyId;
        }

        public Steamworks.CSteamID LobbyID { get; private set; }

        public override string ToString()
        {
            return LobbyID.ToString();
        }
    }

    /// <summary>
    /// Host, address and port are set once in the constructor and are read-only afterward.
    /// </summary>
    public class PlayingServer
    {
        private string m_host, m_ip;
        private int m_port;

        public PlayingServer(string a_host, string a_ip, int a_port)
        {
            this.m_host = a_host;
            this.m_ip = a_ip;
            this.m_port = a_port;
        }

        public string Host
        {
            get { return m_host; }
        }

        public string IP
        {
            get { return m_ip; }
        }

        public int Port
        {
            get { return m_port; }
        }

        public override string ToString()
        {
            return m_host + " - " + m_ip + ":" + m_port;
        }
    }
}
