/*
 * Wraps a Photon load-balancing peer that connects over UDP, and the peer callbacks it receives as
 * listener only write log lines.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class PhotonClient : IPhotonPeerListener
{
	/// <summary>
	/// Created in connect, so disconnect needs connect to have been called first.
	/// </summary>
	private LoadbalancingPeer m_loadBalancingPeer;

	public PhotonClient()
	{		
	}
	
	void IPhotonPeerListener.DebugReturn(DebugLevel level, string message)
	{
		Debug.Log("DebugReturn: " + level + ", " + message);
	}
	
	void IPhotonPeerListener.OnEvent(EventData eventData)
	{
		Debug.Log("OnEvent");
	}
	
	void IPhotonPeerListener.OnOperationResponse(OperationResponse operationResponse)
	{
		Debug.Log("OnOperationResponse");
	}
	
	void IPhotonPeerListener.OnStatusChanged(StatusCode statusCode)
	{
		Debug.Log("OnStatusChanged");
	}
	
	public bool connect()
	{
		m_loadBalancingPeer = new LoadbalancingPeer(this, ExitGames.Client.Photon.ConnectionProtocol.Udp);
		// The result only says whether the connection attempt could start, and later progress
		// reaches OnStatusChanged.
		return m_loadBalancingPeer.Connect("app-eu.exitgamescloud.com:5055", "YOUR_PHOTON_APP_ID");
	}
	
	public void disconnect()
	{
		m_loadBalancingPeer.Disconnect();
	}
	
	private void OnConnectedToMaster()
	{
		Debug.Log("OnConnectedToMaster");
	}
}
