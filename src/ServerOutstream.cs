/*
 * Owns a BinaryWriter over a TcpClient's stream and offers typed write calls, which the
 * UserOutstream and DataOutstream created alongside this instance use to build outgoing messages.
 * Connection state is read from NightNodeServerConnection on each check rather than stored here.
 */
using System.IO;
using System.Net.Sockets;
using UnityEngine;

public class ServerOutstream 
{
    private BinaryWriter m_writer;
    private UserOutstream m_userOutstream;
    private DataOutstream m_dataOutstream;

    public ServerOutstream(TcpClient a_tcpClient)
    {
        // The writer is only created when NightNodeServerConnection reports a connection at
        // construction time; otherwise the field stays null.
        m_writer = NightNodeServerConnection.getIsConnected() ? new BinaryWriter(a_tcpClient.GetStream()) : null;
        m_userOutstream = new UserOutstream(this);
        m_dataOutstream = new DataOutstream(this);
    }

    public bool getIsConnected()
    {
        return NightNodeServerConnection.getIsConnected();
    }

    public void endMessage()
    {
        // A message ends with the char '\0', which BinaryWriter's default UTF-8 encoding writes as
        // one zero byte.
        write('\0');
    }

    public void write(int a_int){
        m_writer.Write(a_int);
    }
    public void write(bool a_bool){
        m_writer.Write(a_bool);
    }
    public void write(char a_char){
        m_writer.Write(a_char);
    }
    public void write(string a_string)
    {
        m_writer.Write(a_string);
    }
    public void write(byte a_byte){
        m_writer.Write(a_byte);
    }
    public void write(byte[] a_bytes){
        m_writer.Write(a_bytes);
    }

    public void disconnectRequest()
    {
        if (!NightNodeServerConnection.getIsConnected())
        {
            return;
        }
        lock (m_writer)
        {
            write((int)ClientPacketTypes.Disconnect);
        }
    }
	
	
    public UserOutstream getUserOutstream()
    {
        return m_userOutstream;
    }

    public DataOutstream getDataOutstream()
    {
        return m_dataOutstream;
    }
}
