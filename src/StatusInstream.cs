/*
 * Handles incoming status messages from a shared ServerInstream: a 32-bit code selects an
 * IncomingPackages case, Disconnect is forwarded to the instream's disconnect, and any other code
 * is logged.
 */
using UnityEngine;

public class StatusInstream 
{
    private ServerInstream m_inStream;

    public StatusInstream(ServerInstream a_inStream)
    {
        m_inStream = a_inStream;
    }

    public void statusResponse()
    {
        IncomingPackages incomingPackageType = (IncomingPackages)m_inStream.readInt32();
        switch (incomingPackageType)
        {
            case IncomingPackages.Disconnect:
                disconnect();
                break;
            default:
                Debug.Log("Unknown Status Response received! " + incomingPackageType);
                m_inStream.advanceToEOM();
                break;
        }
    }

    private void disconnect()
    {
        m_inStream.disconnect();
    }

    /// <summary>
    /// Disconnect is wire code 0, its declaration position.
    /// </summary>
    public enum IncomingPackages
    {
        Disconnect
    }
	
}
