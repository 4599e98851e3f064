using UnityEngine;
using System.Linq;

/// <summary>
/// Photon pinger.
/// </summary>
public class PhotonPinger : Photon.MonoBehaviour{

	/// <summary>
	/// Constant amount of updates per minute makes updates
	/// independent of computer speed
	/// </summary>
	const int UPDATES_PER_MINUTE = 6;	

	/// <summary>
	/// Array for holding pings and which are average
	/// </summary>
	int[] m_pings;

	/// <summary>
	/// How often ping should be updated
	/// </summary>
	float m_updateFrequency;
	/// <summary>
	/// Shortcut variable which tells when next update is allowed
	/// </summary>
	float m_nextUpdate;
	/// <summary>
	/// Shows which index in pings was last updated 
	/// </summary>
	int m_lastIndex;

	/// <summary>
	/// Gets the average ping.
	/// </summary>
	/// <value>The average ping.</value>
	public float AveragePing { get; private set; }

	/// <summary>
	/// Prepares important variables and makes procedures
	/// that can't happen at the field's initialization phase.
	/// </summary>
	private void Awake(){
		//Create array with a predefined length
		m_pings = new int[UPDATES_PER_MINUTE];
		//Get current ping for first element
		int currentPing = PhotonNetwork.GetPing();

		//set current ping to every element of pings array
		for(int i = 0; i < UPDATES_PER_MINUTE; i++){
			m_pings[i] = currentPing;
		}

		//Set update frequency
		m_updateFrequency = 10f;
	}

	/// <summary>
	/// Call ping updates and keep in interval
	/// </summary>
	private void Update(){
		//is PhotonView owned by myself (only myself)
		if(photonView.isMine){
			//when current time has exceed a limit of next update
			//make update
			if(Time.time > m_nextUpdate){
				//Update current element in pings with ping information
				m_pings[m_lastIndex] = PhotonNetwork.GetPing();

				//Init
				AveragePing = 0;

				//Fetch all elements from array
				foreach(int Ping in m_pings){
					//Add to average ping
					AveragePing += Ping;
				}

				//Calculate average ping by dividing it by amount of pings
				//during a minute
				AveragePing /= UPDATES_PER_MINUTE;

                //transform ping from ms to seconds for Gui
                AveragePing /= 1000;

				//Send average ping to others
				photonView.RPC("setAveragePing", PhotonTargets.Others, AveragePing);

				//Shortcut to the next time an update will be allowed to happen
				m_nextUpdate = Time.time + m_updateFrequency;

				//If last element is reached, set index back to zero
				//and start another minute...
				if(++m_lastIndex >= UPDATES_PER_MINUTE){
					m_lastIndex = 0;
				}

				if(PhotonNetwork.isMasterClient && PhotonNetwork.inRoom){
					var hash = PhotonNetwork.room.customProperties;
					hash["ping"] = AveragePing;
					PhotonNetwork.room.SetCustomProperties(hash);
				}
			}
		}
	}

	/// <summary>
	/// Sets the average ping for every player object
	/// </summary>
	/// <param name="a_averagePing">A average ping.</param>
	[RPC]
	private void setAveragePing(float a_averagePing){
		//All shows recieved ping
        AveragePing = a_averagePing;
	}
}
