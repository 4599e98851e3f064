// Stand-in for PUN's PhotonView, PhotonPlayer, Room and friends (Photon Unity Networking 1.x), written from the game's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

public enum PhotonTargets { All, Others, MasterClient, OthersBuffered }
public enum ViewSynchronization { UnreliableOnChange = 3 }

public class PhotonView : Photon.MonoBehaviour
{
    public int viewID;
    public int group;
    public object[] instantiationData;
    public Component observed;
    public ViewSynchronization synchronization;

    // Owner as PUN 1.x derives it from the view id; a scene view (owner 0) belongs to the master client.
    internal int ownerId { get { return viewID / PhotonNetwork.MAX_VIEW_IDS; } }
    public PhotonPlayer owner { get { return ownerId == 0 ? PhotonNetwork.masterClient : PhotonPlayer.Find(ownerId); } }
    public bool isMine { get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); } }

    public static PhotonView Find(int a_viewID)
    {
        foreach (PhotonView v in UnityEngine.Object.FindObjectsOfType(typeof(PhotonView)))
            if (v.viewID == a_viewID) return v;
        return null;
    }

    public void RPC(string a_methodName, PhotonTargets a_target, params object[] a_parameters)
    {
        if (!PhotonNetwork.canSend()) return;
        // Targets Others and OthersBuffered do nothing in this stub, while PUN sends them to the
        // other players and buffers OthersBuffered for players who join later.
        if (a_target == PhotonTargets.Others || a_target == PhotonTargets.OthersBuffered) return;
        if (a_target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient)
        {
            // When hostRpcTo is null, a MasterClient call from a client that is not the master is
            // dropped, while PUN sends it to the master client.
            if (PhotonNetwork.hostRpcTo != null) PhotonNetwork.hostRpcTo(PhotonNetwork.masterClient, this, a_methodName, a_parameters);
            return;
        }
        // Target All runs only on this client here, while PUN runs it locally and also sends it to
        // every other player.
        execute(PhotonNetwork.player, a_methodName, a_parameters);
    }

    public void RPC(string a_methodName, PhotonPlayer a_targetPlayer, params object[] a_parameters)
    {
        if (!PhotonNetwork.canSend()) return;
        // A player other than the local one is reached only through hostRpcTo, and the call is
        // dropped when that is null, while PUN sends it over the network.
        if (a_targetPlayer == PhotonNetwork.player) execute(PhotonNetwork.player, a_methodName, a_parameters);
        else if (PhotonNetwork.hostRpcTo != null) PhotonNetwork.hostRpcTo(a_targetPlayer, this, a_methodName, a_parameters);
    }

    // Runs the [RPC] method of that name on every MonoBehaviour of this object, as a received RPC from a_sender.
    internal void execute(PhotonPlayer a_sender, string a_methodName, object[] a_args)
    {
        a_args = a_args ?? new object[0];
        var info = new PhotonMessageInfo(a_sender);
        bool found = false;
        foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
        {
            foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.Name != a_methodName || !m.IsDefined(typeof(RPC), false)) continue;
                object[] args = matchArgs(m.GetParameters(), a_args, info);
                if (args == null) continue;
                found = true;
                try { m.Invoke(mb, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                break;
            }
        }
        if (!found)
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + a_methodName + "\" marked with the [RPC](C#) or @RPC(JS) property! Args: " + string.Join(", ", Array.ConvertAll(a_args, a => a == null ? "null" : a.GetType().Name)));
    }

    static object[] matchArgs(ParameterInfo[] a_params, object[] a_args, PhotonMessageInfo a_info)
    {
        int n = a_args.Length;
        bool withInfo = a_params.Length == n + 1 && a_params[n].ParameterType == typeof(PhotonMessageInfo);
        if (a_params.Length != n && !withInfo) return null;
        for (int i = 0; i < n; i++)
        {
            Type t = a_params[i].ParameterType;
            if (a_args[i] == null ? t.IsValueType : !t.IsInstanceOfType(a_args[i])) return null;
        }
        if (!withInfo) return a_args;
        var res = new object[n + 1];
        a_args.CopyTo(res, 0);
        res[n] = a_info;
        return res;
    }
}

public class PhotonPlayer
{
    internal int ID { get; set; }
    public string name;
    public ulong SteamId { get; set; }

    internal PhotonPlayer(int a_actorID, string a_name) { ID = a_actorID; name = a_name; }

    internal static PhotonPlayer Find(int a_id) { return PhotonNetwork.m_players.Find(p => p.ID == a_id); }
    public override string ToString() { return string.Format("#{0:00} '{1}'", ID, name); }
}

public class PhotonMessageInfo
{
    public PhotonPlayer sender;
    internal PhotonMessageInfo(PhotonPlayer a_sender) { sender = a_sender; }
}

public class PhotonStream
{
    List<object> m_data;
    int m_index;
    public bool isWriting { get; private set; }
    public bool isReading { get { return !isWriting; } }

    public void Serialize<T>(ref T a_value)
    {
        if (isWriting) m_data.Add(a_value);
        else if (m_index < m_data.Count) a_value = (T)m_data[m_index++];
    }
}

public class TypedLobby { }

public class RoomOptions
{
    public bool isVisible = true;
    internal bool isOpen = true;
    public int maxPlayers;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class RoomInfo
{
    public string name;
    public int maxPlayers;
    public bool open = true;
    public bool visible = true;
    public Hashtable customProperties = new Hashtable();
    internal int m_playerCount;
    public virtual int playerCount { get { return m_playerCount; } }
}

public class Room : RoomInfo
{
    internal List<PhotonPlayer> m_players = new List<PhotonPlayer>();
    internal PhotonPlayer m_master;
    internal string[] m_lobbyProperties = new string[0];

    public override int playerCount { get { return m_players.Count; } }
    public void SetCustomProperties(Hashtable a_props) { customProperties.merge(a_props); }

    // What a client in the lobby sees: only the properties listed for the lobby.
    internal RoomInfo lobbyInfo()
    {
        var info = new RoomInfo { name = name, maxPlayers = maxPlayers, open = open, visible = visible, m_playerCount = playerCount };
        foreach (string key in m_lobbyProperties)
            if (customProperties.ContainsKey(key)) info.customProperties[key] = customProperties[key];
        return info;
    }
}
