/// <summary>
/// The packet types the account server sends to the client, read as an Int32 at the start of each packet.
/// </summary>
public enum ServerPacketTypes
{
    /// <summary>Answers to account requests, read by UserInstream.</summary>
    User,
    /// <summary>Answers to data requests, read by DataInstream.</summary>
    Data,
    /// <summary>Connection status, read by StatusInstream.</summary>
    Status
}
