/*
 * Builds data request messages on a shared ServerOutstream: each request method writes the Data
 * packet type, the DataInstream.DataTypes code it wants back and the requested name, then closes
 * the message with endMessage. Requests made while disconnected are dropped without writing
 * anything.
 */
using System;
using UnityEngine;

public class DataOutstream
{
    private ServerOutstream m_outStream;

    public DataOutstream(ServerOutstream a_outStream)
    { 
        m_outStream = a_outStream;
		
		
		
    }
	
    public void requestString(string a_dataName){
        if(!m_outStream.getIsConnected())
        {
            return;
        }
        // Holding the lock on the stream object keeps these four writes of one request contiguous
        // with respect to other code that locks the same object.
        lock (m_outStream)
        {
            m_outStream.write((int) ClientPacketTypes.Data);
            m_outStream.write((int) DataInstream.DataTypes.String);
            m_outStream.write(a_dataName);
            m_outStream.endMessage();
        }
    }
    public void requestInt(string a_dataName){
        if(!m_outStream.getIsConnected())
        {
            return;
        }
        lock (m_outStream)
        {
            m_outStream.write((int) ClientPacketTypes.Data);
            m_outStream.write((int) DataInstream.DataTypes.Integer);
            m_outStream.write(a_dataName);
            m_outStream.endMessage();
        }
    }

    public void requestTexture(string a_dataName){
        if(!m_outStream.getIsConnected())
        {
            return;
        }
        lock (m_outStream)
        {
            m_outStream.write((int) ClientPacketTypes.Data);
            m_outStream.write((int) DataInstream.DataTypes.Texture2D);
            m_outStream.write(a_dataName);
            m_outStream.endMessage();
        }
    }
    
}
