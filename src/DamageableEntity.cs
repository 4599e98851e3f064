/*
 * Tracks health, team and death state for a networked entity, with the master client as the
 * authority. receiveDamage and heal clamp each change to the range 0 to max health and apply it
 * through setCurrentHealth, which forwards the value to the other clients by RPC. They then fire
 * the instance callbacks, the dealing player's callbacks and the static any-entity lists. Negative
 * damage becomes healing and negative healing becomes damage. A player who joins is sent the
 * current health and team.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DamageableEntity : Photon.MonoBehaviour {
	
	public delegate void healthChangeDel (float amount, Player inflictingPlayer, DamageableEntity affectedEntity, string source);
	public delegate void killDel (Player damageDealer, DamageableEntity damagereceiver, string source);
	
	public healthChangeDel onDamageDealt;
	public healthChangeDel onDamageReceived;
	//When entity dies with this damage
	public killDel onLethalDamage;
	//When entity dies and was dealt lethal damage by this entity
	public killDel onKill;
	//Entity received healing, is called after healing for other callbacks, but before onAnyHeal
	public healthChangeDel onHealReceived;

	//All multi-casts must deal with rogue listeners, if we can't handle exceptions we should probably not even do a mulitcast
	public static LinkedList<healthChangeDel> onAnyDamage = new LinkedList<healthChangeDel> ();
	public static LinkedList <killDel> onAnyLethal = new LinkedList<killDel> ();
	public static LinkedList <healthChangeDel> onAnyHeal = new LinkedList<healthChangeDel> ();
	[NonSerialized]
	public bool vulnerable = true;
	[SerializeField]
	protected float m_maxHealth;
	[SerializeField]
	protected Team m_currentTeam;
	/// <summary>
	/// Set to m_maxHealth in Awake, and kept between 0 and m_maxHealth by setCurrentHealth.
	/// </summary>
	protected float m_curHealth;
	protected bool m_isDead;

	public virtual void Awake ()
	{
		m_curHealth = m_maxHealth;
	}

	public virtual Vector2 getAimPoint ()
	{
		return (Vector2)transform.position;
	}

	public bool sharesTeamWith (DamageableEntity other)
	{
		// An entity always shares a team with itself; otherwise both entities need the same team,
		// and NoTeam never counts as shared.
		return this == other || (other != null && m_currentTeam != Team.NoTeam && other.m_currentTeam == m_currentTeam);
	}

	public virtual void addHealth (float a_value)
	{
		setCurrentHealth (m_curHealth + a_value);
	}

	public virtual float heal (float amount, Player healingPlayer, string source)
	{
		if (amount < 0) {
			// Negative healing is routed to receiveDamage, which throws off the master, and the
			// sign is flipped back; healing of -5 that lands in full returns -5.
			return - receiveDamage (-amount, healingPlayer, source);
		}


		if (amount == 0 || m_curHealth >= m_maxHealth || m_isDead) {
			return 0;
		}

		// Overhealing is cut to the gap: at 80 of 100, healing 30 sets health to 100 and reports
		// 20 to the callbacks and the caller.
		if (amount + m_curHealth < m_maxHealth) {
			addHealth (amount);
		} else {
			amount = m_maxHealth - m_curHealth;
			setCurrentHealth (m_maxHealth);	
		}

		if (onHealReceived != null) {
			onHealReceived (amount, healingPlayer, this, source);
		}

		if (onAnyHeal != null) {
			foreach (healthChangeDel del in onAnyHeal) {
				if (del != null) {
					del (amount, healingPlayer, this, source);
				}
			}
		}

		return amount;
	}

	/**
	* Only successful damage to health that returns a number greater than 0,
	* isn't invulnerable and isn't already dead should result in a nonzero return value
	*/
	public virtual float receiveDamage (float damage, Player damageDealer, string source)
	{
		if (!PhotonNetwork.isMasterClient) {
			throw new InvalidOperationException ("Entity " + this.name + " was dealt damage on client. This function should only be called on server side to avoid mismatches");
		}

		if (damage < 0) {
			return - heal (-damage, damageDealer, source);
		}
		// The check is on health reaching zero, not on m_isDead, so an entity at 0 takes no
		// further damage.
		if (!vulnerable || damage == 0 || m_curHealth == 0 || InvulnerabilityBuff.protects (this)) {
			return 0;
		}
		if (damage < m_curHealth) {
			removeHealth (damage);
		} else {
			// Overkill reports only the health actually lost: 30 damage at 10 health reports 10.
			damage = m_curHealth;
			setCurrentHealth (0f);
		}

		if (onDamageReceived != null) {
			// Callbacks receive the change as a negative amount, while the method returns it as a
			// positive one.
			onDamageReceived (-damage, damageDealer, this, source);
		}
		if (damageDealer != null && damageDealer.onDamageDealt != null) {
			damageDealer.onDamageDealt (-damage, damageDealer, this, source);
		}

		if (onAnyDamage != null) {
			foreach (healthChangeDel del in onAnyDamage) {
				if (del != null) {
					del (-damage, damageDealer, this, source);
				}
			}
		}

		// Only the hit that brings health to zero reaches this block, because later hits stop at
		// the zero-health check above.
		if (m_curHealth == 0f) {
			if (onLethalDamage != null) {
				onLethalDamage (damageDealer, this, source);
			} 
			if (damageDealer != null && damageDealer.onKill != null) {
				damageDealer.onKill (damageDealer, this, source);
			}
			if (onAnyLethal != null) {
				foreach (killDel del in onAnyLethal) {
					if (del != null) {
						// Only the static lethal listeners are wrapped; an exception is logged and
						// the remaining listeners still run.
						try {
							del (damageDealer, this, source);
						} catch (Exception e) {
							Debug.LogException (e);
						}
					}
				}
			}
		}
		return damage;
	}

	public virtual void removeHealth (float a_value)
	{
		setCurrentHealth (m_curHealth - a_value);
		// Reaches every component on this object and its children, and no receiver is required.
		gameObject.BroadcastMessage ("onHealthRemoved", SendMessageOptions.DontRequireReceiver);
	}

	public float getCurrentHealth ()
	{
		return m_curHealth;
	}

	public float getRelativeHealth ()
	{
		// A maximum of zero or less returns 0 instead of dividing by it.
		return m_maxHealth <= 0 ? 0 : m_curHealth / m_maxHealth;
	}

	[RPC]
	public virtual void setCurrentHealth (float a_value)
	{
		// Clamping happens before the broadcast, so clients receive exactly the value the master
		// stores.
		a_value = Mathf.Clamp (a_value, 0, m_maxHealth);
		if (photonView != null && PhotonNetwork.isMasterClient) {
			photonView.RPC ("setCurrentHealth", PhotonTargets.Others, a_value);
		}
		this.m_curHealth = a_value;
	}

	public float getMaxHealth ()
	{
		return m_maxHealth;
	}

	[RPC]
	public void setMaxHealth (float a_value)
	{
		if (photonView != null && PhotonNetwork.isMasterClient) {
			photonView.RPC ("setMaxHealth", PhotonTargets.Others, a_value);
		}
		this.m_maxHealth = a_value;
	}

	public virtual bool getIsDead ()
	{
		return m_isDead;
	}

	public virtual bool getIsDeadOrInactive ()
	{
		return m_isDead;
	}

	[RPC]
	public virtual void setIsDead (bool a_status, bool a_localOnly = false)
	{
		if (photonView != null && PhotonNetwork.isMasterClient && !a_localOnly) {
			// The relay passes a_localOnly as false, but the receivers are not the master, so they
			// do not forward it again.
			photonView.RPC ("setIsDead", PhotonTargets.Others, a_status, false);
		}
		this.m_isDead = a_status;
	}

	[RPC]
	public virtual void setTeamInt (int a_team)
	{
		if (PhotonNetwork.isMasterClient) {
			photonView.RPC ("setTeamInt", PhotonTargets.Others, a_team);
		}
		this.m_currentTeam = (Team)a_team;
	}
	
	public void setTeam (Team a_team)
	{
		setTeamInt ((int)a_team);
	}

	public Team getTeam ()
	{
		return m_currentTeam;
	}

	public int getTeamInt ()
	{
		return (int)m_currentTeam;
	}

	protected virtual void OnPhotonPlayerConnected (PhotonPlayer a_pp)
	{
		if (PhotonNetwork.isMasterClient) {
			// Sent only to the player who joined, bringing it up to date with values set before it
			// arrived.
			photonView.RPC ("setCurrentHealth", a_pp, m_curHealth);
			photonView.RPC ("setTeamInt", a_pp, (int)m_currentTeam);
		}
	}
}
