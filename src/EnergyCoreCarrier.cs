/*
 * Counts the energy cores a player carries. On the master, it hands them to friendly buildings or
 * the team's main base when the player presses the give-core input. The count changes through
 * addCore and setCores, which the master relays to others, and death or inactivity empties it
 * every frame.
 */
using System;
using UnityEngine;

public class EnergyCoreCarrier : Photon.MonoBehaviour
{
	private int m_maxNumberOfCores;
	private Player m_player;

	void Awake ()
	{
		m_player = GetComponent<Player> ();
		if (m_player == null) {
			Debug.LogError ("No player for found EnergyCoreCarrier, destroying this component!");
			Destroy (this);
			return;
		}
	}

	private void Update ()
	{
		if (m_player.getIsDeadOrInactive ()) {
			NumberOfCores = 0;
		} else if (PhotonNetwork.isMasterClient && m_player.getInputs ().isButtonDown (PlayerInputs.Button.GiveCore)) {
			attemptToDeliverCores ();
		}
	}

	[RPC]
	public void addCore ()
	{
		// The count never exceeds MaxNumberOfCores, which is zero until assigned; a full carrier
		// ignores the call without relaying it.
		if (NumberOfCores == m_maxNumberOfCores) {
			return;
		}

		if (PhotonNetwork.isMasterClient) {
			photonView.RPC ("addCore", PhotonTargets.Others);
		}
		++NumberOfCores;
	}

	[RPC]
	public void setCores (int numOfCores)
	{
		if (numOfCores < 0 || numOfCores > m_maxNumberOfCores) {
			throw new ArgumentException ("Expected a number greater than or equal to 0 and smaller than or equal to " + m_maxNumberOfCores + ", recived " + numOfCores);
		}

		if (PhotonNetwork.isMasterClient) {
			photonView.RPC ("setCores", PhotonTargets.Others, numOfCores);
		}
		NumberOfCores = numOfCores;
	}

	private void attemptToDeliverCores ()
	{
		//Main core delivery
		if (NumberOfCores > 0) {
			int numOfCoresLeft = NumberOfCores;
			bool playedSound = false;
			// The search radius is this object's SphereCollider radius, so the carrier needs one.
			foreach (Collider c in Physics.OverlapSphere (transform.position, ((SphereCollider)collider).radius)) {
				Building building = c.GetComponent<Building> ();
				if (building != null && building.sharesTeamWith (m_player)) {
					if (!playedSound && DeliverSound != null) {
						AudioSource.PlayClipAtPoint (DeliverSound, transform.position, Options.getSfxVolume ());
						playedSound = true;
					}
					// The count giveCore returns is what is offered to the next overlap, and 0
					// ends the search.
					numOfCoresLeft = building.giveCore (m_player, numOfCoresLeft);
					if (numOfCoresLeft == 0)
						break;
				}
				
				MainBase mainBase = c.GetComponent<MainBase> ();
				if (mainBase != null && mainBase.team == m_player.getTeam ()) {
					// A matching main base takes all remaining cores at once.
					mainBase.giveCores (m_player, numOfCoresLeft);
					numOfCoresLeft = 0;
					break;
				}
			}
		
			if (numOfCoresLeft != NumberOfCores) {
				setCores (numOfCoresLeft);
			}
		}
	}

	public AudioClip RepairSound {
		get;
		set;
	}

	public AudioClip DeliverSound {
		get;
		set;
	}

	public int NumberOfCores {
		get;
		private set;
	}

	public int MaxNumberOfCores {
		get {
			return m_maxNumberOfCores;
		}
		set {
			if (value < 0) {
				throw new System.ArgumentException ();
			}
			// Lowering the maximum below the current count trims the count down to it.
			if (NumberOfCores > value) {
				NumberOfCores = value;
			}
			m_maxNumberOfCores = value;
		}
	}
}
