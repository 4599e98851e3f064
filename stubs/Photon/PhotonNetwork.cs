// Stand-in for PUN's PhotonNetwork (Photon Unity Networking 1.x, with this game's additions), written from the game's callers.
// Offline mode works locally; the cloud is an in-process lobby: rooms created here plus rooms host/ adds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Simulates PUN inside the process. Operations change state at once or queue a callback, and
/// serviceFrame runs the queue once per frame, sending each callback by SendMessage to every
/// GameObject. Callbacks queued during a callback wait for the next frame. Changing offline mode,
/// Disconnect and hostReset bump an epoch that cancels pending callbacks. Rooms live in a local
/// list that the host methods can fill with other players, rooms and incoming RPCs. View IDs are
/// the owner ID times 1000 plus a rotating sub ID. Unlike PUN, GetPing always returns 0 and
/// RemoveRPCs does nothing.
/// </summary>
public static class PhotonNetwork
{
    internal const int MAX_VIEW_IDS = 1000;

    public static ServerSettings PhotonServerSettings;
    public static NetworkingPeer networkingPeer;
    public static bool automaticallySyncScene;
    public static int sendRate, sendRateOnSerialize;

    internal static List<PhotonPlayer> m_players;
    static PhotonPlayer m_player;
    static Room m_room;
    static List<Room> m_rooms;
    static List<Action> m_queue;
    static HashSet<int> m_allocated;
    static List<GameObject> m_instantiated;
    static bool m_offline, m_connected, m_lobby, m_busy;
    static int m_nextActor, m_lastSubId, m_epoch;

    static PhotonNetwork() { hostReset(); }

    public static PhotonPlayer player { get { return m_player; } }
    public static string playerName { get { return m_player.name; } set { m_player.name = value; } }
    public static PhotonPlayer masterClient { get { return m_offline && m_room == null ? m_player : m_room == null ? null : m_room.m_master; } }
    public static bool isMasterClient { get { return m_offline || (m_room != null && m_room.m_master == m_player); } }
    public static Room room { get { return m_room; } }
    public static bool inRoom { get { return m_room != null; } }
    public static bool insideLobby { get { return m_lobby; } }
    internal static bool connected { get { return m_offline || m_connected; } }
    public static bool connectedAndReady { get { return m_offline || (m_connected && !m_busy); } }
    public static int GetPing() { return 0; }
    public static float GetPingInSeconds() { return GetPing() / 1000f; }

    public static bool offlineMode
    {
        get { return m_offline; }
        set
        {
            if (value == m_offline) return;
            m_epoch++;
            m_busy = false;
            if (value && m_connected) { Debug.LogWarning("Starting OFFLINE mode while connected: disconnecting first."); Disconnect(); }
            m_offline = value;
            m_room = null;
            m_player.ID = value ? 1 : -1;
            m_players = new List<PhotonPlayer> { m_player };
            m_nextActor = 2;
        }
    }

    public static bool ConnectUsingSettings(string a_gameVersion)
    {
        if (m_connected || m_busy) { Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'."); return false; }
        if (m_offline) { offlineMode = false; Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline."); }
        m_busy = true;
        // a real connection takes longer than a frame: the scene's scripts have started before it answers
        queue(() => queue(() =>
        {
            m_busy = false;
            m_connected = true;
            send("OnConnectedToPhoton");
            joinLobby();
        }));
        return true;
    }

    public static void Disconnect()
    {
        m_epoch++;
        m_busy = false;
        if (!m_offline && !m_connected) return;
        bool wasInRoom = m_room != null;
        if (wasInRoom) leaveRoomState();
        m_offline = m_connected = m_lobby = false;
        queue(() =>
        {
            if (wasInRoom) send("OnLeftRoom");
            send("OnDisconnectedFromPhoton");
        });
    }

    public static void LeaveLobby()
    {
        if (!m_lobby) return;
        m_lobby = false;
        queue(() => send("OnLeftLobby"));
    }

    public static RoomInfo[] GetRoomList()
    {
        return m_offline || !m_connected ? new RoomInfo[0] : m_rooms.Where(r => r.visible).Select(r => r.lobbyInfo()).ToArray();
    }

    public static bool CreateRoom(string a_roomName, RoomOptions a_options, TypedLobby a_lobby)
    {
        if (!canOperate("CreateRoom")) return false;
        a_options = a_options ?? new RoomOptions();
        var r = new Room { name = string.IsNullOrEmpty(a_roomName) ? Guid.NewGuid().ToString() : a_roomName, maxPlayers = a_options.maxPlayers,
            open = a_options.isOpen, visible = a_options.isVisible, m_lobbyProperties = a_options.customRoomPropertiesForLobby ?? new string[0] };
        if (a_options.customRoomProperties != null) r.customProperties.merge(a_options.customRoomProperties);
        queue(() =>
        {
            m_busy = false;
            if (!m_offline && m_rooms.Any(o => o.name == r.name)) { send("OnPhotonCreateRoomFailed"); return; }
            if (!m_offline) m_rooms.Add(r);
            enterRoom(r, true);
        });
        return true;
    }

    public static bool JoinRoom(string a_roomName)
    {
        if (!canOperate("JoinRoom")) return false;
        queue(() =>
        {
            m_busy = false;
            if (m_offline) { enterRoom(new Room { name = a_roomName }, false); return; }
            Room r = m_rooms.FirstOrDefault(o => o.name == a_roomName);
            if (r == null || !r.open || isFull(r)) send("OnPhotonJoinRoomFailed");
            else enterRoom(r, false);
        });
        return true;
    }

    public static bool JoinRandomRoom(Hashtable a_expectedProperties, int a_expectedMaxPlayers)
    {
        if (!canOperate("JoinRandomRoom")) return false;
        queue(() =>
        {
            m_busy = false;
            if (m_offline) { enterRoom(new Room { name = "offline room" }, false); return; }
            Room r = m_rooms.FirstOrDefault(o => o.open && o.visible && !isFull(o)
                && (a_expectedMaxPlayers == 0 || o.maxPlayers == a_expectedMaxPlayers)
                && (a_expectedProperties == null || a_expectedProperties.All(kv => o.m_lobbyProperties.Contains(kv.Key as string) && Equals(o.customProperties[kv.Key], kv.Value))));
            if (r == null) send("OnPhotonRandomJoinFailed");
            else enterRoom(r, false);
        });
        return true;
    }

    public static void LeaveRoom()
    {
        if (!m_offline && m_room == null) { Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one."); return; }
        m_busy = !m_offline;
        queue(() =>
        {
            m_busy = false;
            if (!m_offline && m_room == null) return;
            leaveRoomState();
            send("OnLeftRoom");
            if (m_connected) queue(joinLobby);
        });
    }

    public static void LoadLevel(int a_level)
    {
        if (automaticallySyncScene && m_room != null && isMasterClient) m_room.customProperties["curScn"] = a_level;
        Application.LoadLevel(a_level);
    }

    public static void LoadLevel(string a_level)
    {
        if (automaticallySyncScene && m_room != null && isMasterClient) m_room.customProperties["curScn"] = a_level;
        Application.LoadLevel(a_level);
    }

    public static GameObject Instantiate(string a_prefabName, Vector3 a_position, Quaternion a_rotation, int a_group, object[] a_data = null)
    {
        if (!m_offline && m_room == null) { Debug.LogError("Failed to Instantiate prefab: " + a_prefabName + ". Client should be in a room."); return null; }
        return instantiate(m_player, a_prefabName, a_position, a_rotation, a_group, a_data);
    }

    public static void Destroy(PhotonView a_view) { if (a_view != null) Destroy(a_view.gameObject); }

    public static void Destroy(GameObject a_go)
    {
        if (a_go == null) { Debug.LogError("Failed to 'network-remove' GameObject because it's null."); return; }
        foreach (PhotonView v in a_go.GetComponentsInChildren<PhotonView>(true)) m_allocated.Remove(v.viewID);
        m_instantiated.Remove(a_go);
        UnityEngine.Object.Destroy(a_go);
    }

    public static void DestroyPlayerObjects(PhotonPlayer a_player)
    {
        m_instantiated.RemoveAll(go => go == null);
        foreach (GameObject go in m_instantiated.ToArray())
            if (go.GetComponentsInChildren<PhotonView>(true)[0].ownerId == a_player.ID) Destroy(go);
    }

    public static void RemoveRPCs(PhotonView a_view) { }
    public static int AllocateViewID() { return allocateViewID(m_player.ID); }
    public static void UnAllocateViewID(int a_viewID) { m_allocated.Remove(a_viewID); }

    // ---- host/test API ----

    public static Room hostAddRoom(string a_name, int a_gameMode, int a_players, int a_maxPlayers)
    {
        var r = new Room { name = a_name, maxPlayers = a_maxPlayers, m_lobbyProperties = new[] { "gameMode" } };
        r.customProperties["gameMode"] = a_gameMode;
        for (int i = 1; i <= a_players; i++) r.m_players.Add(new PhotonPlayer(i, "Player" + i));
        r.m_master = r.m_players.FirstOrDefault();
        m_rooms.Add(r);
        if (m_lobby) queue(() => send("OnReceivedRoomListUpdate"));
        return r;
    }

    public static PhotonPlayer hostAddPlayer(string a_name)
    {
        var pp = new PhotonPlayer(m_nextActor++, a_name);
        m_players.Add(pp);
        queue(() => send("OnPhotonPlayerConnected", pp));
        return pp;
    }

    // Another player leaves the local room.
    public static void hostRemovePlayer(PhotonPlayer a_player)
    {
        m_players.Remove(a_player);
        queue(() => send("OnPhotonPlayerDisconnected", a_player));
    }

    public static GameObject hostInstantiateFor(PhotonPlayer a_owner, string a_prefabName, Vector3 a_position, Quaternion a_rotation, object[] a_data)
    {
        return instantiate(a_owner, a_prefabName, a_position, a_rotation, 0, a_data);
    }

    // Sees each RPC sent to another player (who does not exist here), as that player's client would receive it.
    public static Action<PhotonPlayer, PhotonView, string, object[]> hostRpcTo;

    // An RPC that another player's client sends to this one.
    public static void hostRpcFrom(PhotonPlayer a_sender, PhotonView a_view, string a_methodName, params object[] a_parameters)
    {
        a_view.execute(a_sender, a_methodName, a_parameters);
    }

    internal static void hostReset()
    {
        hostRpcTo = null;
        PhotonServerSettings = new ServerSettings();
        networkingPeer = new NetworkingPeer();
        automaticallySyncScene = false;
        sendRate = 20;
        sendRateOnSerialize = 10;
        m_player = new PhotonPlayer(-1, "");
        m_players = new List<PhotonPlayer> { m_player };
        m_room = null;
        m_rooms = new List<Room>();
        m_queue = new List<Action>();
        m_allocated = new HashSet<int>();
        m_instantiated = new List<GameObject>();
        m_offline = m_connected = m_lobby = m_busy = false;
        m_nextActor = 2;
        m_lastSubId = 0;
        m_epoch++;
    }

    // ---- plumbing ----

    // The engine stand-in's frame loop (EngineHost.step) calls this at the start of every frame: runs what was queued before it.
    internal static void serviceFrame()
    {
        var todo = m_queue;
        m_queue = new List<Action>();
        foreach (Action a in todo) a();
    }

    internal static bool canSend()
    {
        if (connected) return true;
        Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
        return false;
    }

    static void queue(Action a_action)
    {
        int epoch = m_epoch;
        m_queue.Add(() => { if (epoch == m_epoch) a_action(); });
    }

    static void send(string a_message, object a_arg = null)
    {
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
            if (go != null) go.SendMessage(a_message, a_arg, SendMessageOptions.DontRequireReceiver);
    }

    static bool canOperate(string a_operation)
    {
        if (m_offline ? m_room == null : m_connected && !m_busy && m_room == null) { m_busy = !m_offline; return true; }
        Debug.LogError(a_operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby.");
        return false;
    }

    static bool isFull(Room a_room) { return a_room.maxPlayers > 0 && a_room.playerCount >= a_room.maxPlayers; }

    static void joinLobby()
    {
        m_lobby = true;
        send("OnJoinedLobby");
        send("OnReceivedRoomListUpdate");
    }

    static void enterRoom(Room a_room, bool a_created)
    {
        m_lobby = false;
        m_room = a_room;
        if (m_offline) a_room.m_players = m_players;
        else
        {
            m_nextActor = a_room.m_players.Select(p => p.ID).DefaultIfEmpty(0).Max() + 1;
            m_player.ID = m_nextActor++;
            a_room.m_players.Add(m_player);
            m_players = a_room.m_players;
        }
        if (a_room.m_master == null) a_room.m_master = m_player;
        if (a_created) send("OnCreatedRoom");
        send("OnJoinedRoom");
        object scene = a_room.customProperties["curScn"];
        if (automaticallySyncScene && !isMasterClient && scene != null)
        {
            if (scene is int) { if ((int)scene != Application.loadedLevel) Application.LoadLevel((int)scene); }
            else if ((string)scene != Application.loadedLevelName) Application.LoadLevel((string)scene);
        }
    }

    // Leaves the current room: PUN cleans up what was instantiated and drops the room when nobody is left.
    static void leaveRoomState()
    {
        foreach (GameObject go in m_instantiated) if (go != null) UnityEngine.Object.Destroy(go);
        m_instantiated.Clear();
        m_allocated.Clear();
        if (m_room != null && !m_offline)
        {
            m_room.m_players.Remove(m_player);
            if (m_room.m_players.Count == 0) m_rooms.Remove(m_room);
            else if (m_room.m_master == m_player) m_room.m_master = m_room.m_players[0];
        }
        m_room = null;
        if (!m_offline) m_player.ID = -1;
        m_players = new List<PhotonPlayer> { m_player };
    }

    static int allocateViewID(int a_ownerId)
    {
        for (int i = 1; i < MAX_VIEW_IDS; i++)
        {
            int sub = (m_lastSubId + i) % MAX_VIEW_IDS;
            if (sub == 0 || !m_allocated.Add(a_ownerId * MAX_VIEW_IDS + sub)) continue;
            m_lastSubId = sub;
            return a_ownerId * MAX_VIEW_IDS + sub;
        }
        throw new Exception("AllocateViewID() failed. User " + a_ownerId + " is out of subIds, as all viewIDs are used.");
    }

    // Like PUN: the prefab's views get their ids and data before it is cloned (so Awake sees them), then OnPhotonInstantiate.
    static GameObject instantiate(PhotonPlayer a_owner, string a_prefabName, Vector3 a_position, Quaternion a_rotation, int a_group, object[] a_data)
    {
        var prefab = Resources.Load(a_prefabName) as GameObject;
        if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + a_prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)"); return null; }
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
        if (views.Length == 0) { Debug.LogError("Failed to Instantiate prefab: " + a_prefabName + ". Prefab must have a PhotonView component."); return null; }
        foreach (PhotonView v in views) { v.viewID = allocateViewID(a_owner.ID); v.instantiationData = a_data; v.group = a_group; }
        var go = (GameObject)UnityEngine.Object.Instantiate(prefab, a_position, a_rotation);
        foreach (PhotonView v in views) { v.viewID = 0; v.instantiationData = null; }
        m_instantiated.Add(go);
        go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(a_owner), SendMessageOptions.DontRequireReceiver);
        return go;
    }
}
