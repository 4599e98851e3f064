/*
 * A pickup that heals a player and refills their ammo on contact, under master-client control.
 * Awake fixes its expiry time. FixedUpdate destroys it on the master once it expires, moves it
 * toward an assigned target player, and tints its renderers by whether the local player could
 * collect it. OnTriggerEnter on the master does the collecting and destroys the core over the
 * network. The team, target and source setters apply the value locally and, on the master, forward
 * it to other clients by RPC using view ids.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class EnergyCore : Photon.MonoBehaviour
{
	public static string HEAL_SOURCE_NAME = "EnergyCore";

	public Color m_canCollectColor = Color.white;
	public Color m_cannotBeCollectColor = Color.red;

	public float m_healthIncreasement = 9;
	//Speed to move towards target
	public float m_speed = 21;
	public float m_lifetime = 36;
	//Particles that is spawned in the location when collected
	public GameObject m_onCollectEffect;

	private Player m_sourcePlayer, m_targetPlayer;
	private string m_inflictingWeapon;
	private float m_lifeTimeOver;
	private Team m_team;

	public void Awake ()
	{
		// Expiry is an absolute time: a core spawned at 10 with the default lifetime of 36 expires
		// at 46.
		m_lifeTimeOver = m_lifetime + Time.time;
	}

	public void FixedUpdate ()
	{
		if (PhotonNetwork.isMasterClient && m_lifeTimeOver <= Time.time) {
			PhotonNetwork.Destroy (gameObject);
			return;
		}

		//Move towards player
		if (m_targetPlayer != null) {
			if (canBeCollected (m_targetPlayer, true)) {
				// Moves at most m_speed * fixedDeltaTime per physics tick (for example 21 * 0.02 =
				// 0.42 units) and never overshoots the target.
				Vector2 pos = Vector2.MoveTowards (transform.position, m_targetPlayer.transform.position, m_speed * Time.fixedDeltaTime);
				rigidbody.MovePosition (pos);
			} else if(PhotonNetwork.isMasterClient) {
				// Only the master drops a target that can no longer collect; clients just stop
				// moving and wait for the RPC.
				setTargetPlayer (null);
			}
		}

		//Set color as feedback to the local player
		Color tintColor = canBeCollected (Main.getInstance ().getLocalPlayer (), false) ? m_canCollectColor : m_cannotBeCollectColor;
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			if (r != null && r.material != null) {
				r.material.SetColor ("_TintColor", tintColor);
			}
		}
	}

	public void OnDestroy ()
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			if (r != null && r.material != null) {
				// Reading .material during tinting creates a copy per renderer, so those copies
				// are destroyed here along with the core.
				DestroyImmediate (r.material);
			}
		}
	}

	public void OnTriggerEnter (Collider c)
	{
		if (PhotonNetwork.isMasterClient) {
			// With no target, any collectable player who touches the core takes it; with a target,
			// only that player can.
			if (m_targetPlayer == null) {
				if (c.tag == "Player") {
					Player assignPlayer = c.GetComponent<Player> ();
					if (canBeCollected (assignPlayer, true)) {
						collectToPlayer (c.GetComponent<Player> ());
						if (m_onCollectEffect != null) {
							Instantiate (m_onCollectEffect, transform.position, transform.rotation);
						}
						PhotonNetwork.Destroy (gameObject);
					}
				}
			} else if (c.gameObject == m_targetPlayer.gameObject && canBeCollected (m_targetPlayer, true)) {
				collectToPlayer (m_targetPlayer);
				if (m_onCollectEffect != null) {
					Instantiate (m_onCollectEffect, transform.position, transform.rotation);
				}
				PhotonNetwork.Destroy (gameObject);
			}
		}
	}

	public string getInflictingWeaponName ()
	{
		return m_inflictingWeapon;
	}

	public void setInflictingWeaponName (string a_weaponName)
	{
		m_inflictingWeapon = a_weaponName;
	}

	public void setInflictingWeaponName (Weapon a_weapon)
	{
		m_inflictingWeapon = a_weapon.name;
	}

	public Player getTargetPlayer ()
	{
		return m_targetPlayer;
	}

	public void setTeam (Team team)
	{
		m_team = team;
		if (PhotonNetwork.isMasterClient) {
			photonView.RPC ("setTeamFromInt", PhotonTargets.Others, (int)team);
			if (m_targetPlayer != null && !canBeCollected (m_targetPlayer, true)) {
				setTargetPlayer (null);
			}
		}
	}

	[RPC]
	public void setTeamFromInt (int team)
	{
		m_team = (Team)team;
		if (PhotonNetwork.isMasterClient && m_targetPlayer != null && !canBeCollected (m_targetPlayer, true)) {
			setTargetPlayer (null);
		}
	}

	[RPC]
	public void setTargetPlayerFromId (int a_viewId)
	{
		// A view id of 0 means no player, which matches what setTargetPlayer and setSourcePlayer
		// send for null.
		m_targetPlayer = a_viewId == 0 ? null : PhotonView.Find (a_viewId).GetComponent<Player> ();
	}

	public void setTargetPlayer (Player a_player)
	{
		// A player who cannot collect is ignored and the old target kept; null always clears the
		// target.
		if (a_player == null || canBeCollected (a_player, true)) {
			if (PhotonNetwork.isMasterClient) {
				photonView.RPC ("setTargetPlayerFromId", PhotonTargets.Others, a_player == null ? 0 : a_player.photonView.viewID);
			}
			m_targetPlayer = a_player;
		}
	}

	public Player getSourcePlayer ()
	{
		return m_sourcePlayer;
	}

	[RPC]
	public void setSourcePlayerFromId (int a_viewId)
	{
		m_sourcePlayer = a_viewId == 0 ? null : PhotonView.Find (a_viewId).GetComponent<Player> ();
	}

	public void setSourcePlayer (Player a_player)
	{
		if (PhotonNetwork.isMasterClient) {
			photonView.RPC ("setSourcePlayerFromId", PhotonTargets.Others, a_player == null ? 0 : a_player.photonView.viewID);
		}
		m_sourcePlayer = a_player;
	}

	public bool canBeCollected (Player collector, bool checkIfActive)
	{
		// The collector must be non-null and, when checkIfActive is set, alive. Then either side
		// having NoTeam, or both being on the same team, lets it collect.
		return collector != null && (!checkIfActive || !collector.getIsDeadOrInactive ()) && (m_team == Team.NoTeam || collector.getTeam () == Team.NoTeam || m_team == collector.getTeam ());
	}


	private void collectToPlayer (Player p)
	{
		// Credits the heal to m_sourcePlayer rather than the collector, with HEAL_SOURCE_NAME as
		// the source.
		p.heal (m_healthIncreasement, m_sourcePlayer, HEAL_SOURCE_NAME);
		EnergyCoreCarrier carrier = null;
		//If the player has carrier set incrementations
		if ((carrier = p.GetComponent<EnergyCoreCarrier> ()) != null) {
			carrier.addCore ();
		}
		//Add weapon ammo
		foreach (Weapon w in p.m_weaponSystem.getActiveWeapons()) {
			if (w != null) {
				w.addAmmo (w.AmmoCoreRefill);
			}
		}
	}
}
