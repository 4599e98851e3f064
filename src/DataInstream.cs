/*
 * Dispatches one incoming data message from a shared ServerInstream: a leading 32-bit code selects
 * a DataTypes case and its handler, while any other code is logged and followed by a call to
 * advanceToEOM.
 */
using System;
using UnityEngine;

public class DataInstream
{
    private ServerInstream m_inStream;

    public DataInstream(ServerInstream a_inStream) 
    {
        m_inStream = a_inStream;
    }

    public void dataResponse(){
        int dataType = m_inStream.readInt32();
        // Wire codes follow enum declaration order: String is 0, Integer 1, Texture2D 2, so a code
        // of 5 reaches default.
        switch ((DataTypes)dataType){
            case DataInstream.DataTypes.String:
                stringResponse();
                break;
            case DataInstream.DataTypes.Integer:
                intResponse();
                break;
            case DataInstream.DataTypes.Texture2D:
                textureResponse();
                break;
            default:
                Debug.Log("Unknown data received!");
                m_inStream.advanceToEOM();
                break;
        }
    }

    private void stringResponse(){
    }

    private void intResponse(){
    }

    private void textureResponse(){
    }



    public enum DataTypes{
        String,
        Integer,
        Texture2D
    }
	
}
