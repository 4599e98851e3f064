// Stand-in for ExitGames.Client.Photon (Photon client library) and PUN's peer classes, written from the game's callers.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Hashtable's indexer gives null for a missing key instead of throwing, as Photon's does.
    /// PhotonPeer.Connect always returns false and Disconnect does nothing, unlike the library's
    /// peer, which opens and closes a connection.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object a_key]
        {
            get { object v; TryGetValue(a_key, out v); return v; }
            set { base[a_key] = value; }
        }

        internal void merge(Hashtable a_props)
        {
            foreach (var kv in new List<KeyValuePair<object, object>>(a_props))
            {
                if (kv.Value == null) Remove(kv.Key);
                else base[kv.Key] = kv.Value;
            }
        }
    }

    public enum DebugLevel { }
    public enum ConnectionProtocol { Udp }
    public enum StatusCode { }
    public class OperationResponse { }
    public class EventData { }

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }

    public class PhotonPeer
    {
        internal PhotonPeer(IPhotonPeerListener a_listener, ConnectionProtocol a_protocol) { }

        // No Photon server exists here: a direct connection attempt never starts.
        public virtual bool Connect(string a_serverAddress, string a_applicationName) { return false; }
        public virtual void Disconnect() { }
    }
}

public class LoadbalancingPeer : PhotonPeer
{
    public LoadbalancingPeer(IPhotonPeerListener a_listener, ConnectionProtocol a_protocol) : base(a_listener, a_protocol) { }
}

public enum ServerConnection { MasterServer, GameServer }

public class NetworkingPeer : LoadbalancingPeer
{
    internal NetworkingPeer() : base(null, ConnectionProtocol.Udp) { }
    public ServerConnection server { get { return PhotonNetwork.room != null && !PhotonNetwork.offlineMode ? ServerConnection.GameServer : ServerConnection.MasterServer; } }
}

public enum CloudServerRegion { EU, US, Asia, Japan }

public class ServerSettings
{
    public CloudServerRegion Region;
    public void setRegion(CloudServerRegion a_region) { Region = a_region; }
}

public enum DisconnectCause { }
