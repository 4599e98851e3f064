/// <summary>
/// The packet types the client sends to the account server, written as an Int32 at the start of each packet.
/// </summary>
public enum ClientPacketTypes
{
    /// <summary>Account requests, read as UserPackets.</summary>
    User,
    /// <summary>Data requests, read as DataInstream.DataTypes.</summary>
    Data,
    /// <summary>The client leaves; the server answers with a Status Disconnect packet and closes the connection.</summary>
    Disconnect
}
