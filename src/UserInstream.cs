using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Reads the User packets of the account server (on the network thread) and keeps them for the menus to handle.
/// A packet is Int32 UserPackets type, then bool succeeded, string message, Int32 result
/// (AccessResponse instead: Int32 count, then count Int32 access ids); ServerInstream reads the closing '\0'.
/// </summary>
public class UserInstream
{
    private ServerInstream m_inStream;
    private List<UserResponse> m_userResponseList = new List<UserResponse>();
    private List<int> m_userAccess;

    /// <summary>
    /// Creates the reader for the given server stream.
    /// </summary>
    public UserInstream(ServerInstream a_inStream)
    {
        m_inStream = a_inStream;
    }

    /// <summary>
    /// Reads one User packet after its ServerPacketTypes.User.
    /// </summary>
    public void userResponse()
    {
        UserPackets type = (UserPackets)m_inStream.readInt32();
        if (type == UserPackets.AccessResponse)
        {
            List<int> access = new List<int>();
            for (int count = m_inStream.readInt32(); count > 0; count--)
            {
                access.Add(m_inStream.readInt32());
            }
            lock (this)
            {
                m_userAccess = access;
            }
            return;
        }

        bool succeeded = m_inStream.readBool();
        string message = m_inStream.readString();
        int result = m_inStream.readInt32();
        lock (m_userResponseList)
        {
            m_userResponseList.Add(new UserResponse(succeeded, message, result, type));
            Monitor.PulseAll(m_userResponseList);
        }
    }

    /// <summary>
    /// Returns the live list of responses not handled yet; whoever handles one removes it. Each new response pulses
    /// the list's monitor.
    /// </summary>
    public List<UserResponse> getUserResponseList()
    {
        return m_userResponseList;
    }

    /// <summary>
    /// Returns the access ids that arrived last and forgets them, or null if none arrived since the last call.
    /// </summary>
    public List<int> getAndClearUserAccess()
    {
        lock (this)
        {
            List<int> access = m_userAccess;
            m_userAccess = null;
            return access;
        }
    }
}
