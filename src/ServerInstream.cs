using System.IO;
using System.Threading;
using System.Net.Sockets;
using UnityEngine;

public class ServerInstream
{
    private Thread m_thread;
    private bool m_shouldStop;
    private BinaryReader m_reader;
    // The char that peekChar() has read ahead (the network stream cannot seek back), or -1; readChar() returns it first.
    private int m_peekedChar = -1;

    private UserInstream m_userInstream;
    private DataInstream m_dataInstream;
    private StatusInstream m_statusInstream;

    public ServerInstream(TcpClient a_tcpClient) 
    {
        // With no connection at construction time the reader stays null. The instance must be
        // built after connecting for any read to work.
        m_reader = NightNodeServerConnection.getIsConnected() ? new BinaryReader(a_tcpClient.GetStream()) : null; 
        // Each sub-stream gets this object so that all reads share one reader and one peek buffer.
        m_userInstream = new UserInstream(this);
        m_dataInstream = new DataInstream(this);
        m_statusInstream = new StatusInstream(this);
    }
	
    public void connectedToServer()
    {
        //Spawn new thread to listen to incoming data
        m_thread = new Thread(poll);
        m_thread.IsBackground = true; // Unity ended such threads with the program; .NET waits for foreground threads
        m_thread.Start();
    }

    public void disconnect()
    {
        NightNodeServerConnection.disconnect();
        //Stop incoming thread
        m_shouldStop = true;
    }

    public void advanceToEOM()
    {
        // Stops before the '\0' terminator without consuming it. readPackets then reads it as the
        // end marker.
        while (peekChar() != '\0')
        {
            readChar();
        }
    }

    private void poll()
    {
        try
        {
            readPackets();
        }
        catch (IOException)
        {
            // The server closed the connection. (Unity only logged a thread's exception, .NET would end the program.)
            disconnect();
        }
        //Wait for thread to end for 1s and then finish
        m_thread.Join(1000);
    }

    private void readPackets()
    {
        // Checked only between packets. A ReadInt32 blocked on the socket keeps waiting until data
        // arrives or the stream fails.
        while (!m_shouldStop)
        {
            // Packet layout: Int32 type, payload, then a '\0' char.
            int packetType = m_reader.ReadInt32();

            switch ((ServerPacketTypes)packetType)
            {
                case ServerPacketTypes.User:
                    m_userInstream.userResponse();
                    break;
                case ServerPacketTypes.Data:
                    m_dataInstream.dataResponse();
                    break;
                case ServerPacketTypes.Status:
                    m_statusInstream.statusResponse();
                    break;
                default:
                    Debug.Log("Unknown packet received! " + packetType);
                    advanceToEOM();
                    break;
            }

            // A mismatch is only logged; the stream is not resynchronised.
            if (readChar() != '\0')
            {
                Debug.Log("End Character Mismatch!");
            }
        }
    }

    /// <summary>
    /// Reads the reader directly, bypassing m_peekedChar. A peeked char must be consumed with
    /// readChar first, or these read past it.
    /// </summary>
    public int readInt32()
    {
        return m_reader.ReadInt32();
    }

    public string readString(){
        return m_reader.ReadString();
    }

    public char readChar()
    {
        if (m_peekedChar >= 0)
        {
            char peeked = (char)m_peekedChar;
            m_peekedChar = -1;
            return peeked;
        }
        return m_reader.ReadChar();
    }

    public bool readBool()
    {
        return m_reader.ReadBoolean();
    }

    public byte readByte()
    {
        return m_reader.ReadByte();
    }

    public int peekChar()
    {
        if (m_peekedChar < 0)
        {
            // Returns -1 at end of stream, so the next peek reads again. readChar then throws
            // EndOfStreamException, an IOException that poll catches.
            m_peekedChar = m_reader.Read();
        }
        return m_peekedChar;
    }

    public UserInstream getUserInstream()
    {
        return m_userInstream;
    }

    public DataInstream getDataInstream()
    {
        return m_dataInstream;
    }
}
