using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps track of all the players kill streaks.
/// </summary>
public class KillStreakManager
{
	private class KillStreakEntry
	{
		public KillStreakEntry(Player a_player, Player a_firstKill)
		{
			Player = a_player;
			m_killList.Add(a_firstKill);
			RemoveTime = Time.time + KILL_STREAK_DURATION;
		}
		public Player Player { get; private set; }
		//Time at which the streak expires.
		public float RemoveTime { get; private set; }
		
		public bool Changed { get; private set; }
		/// <summary>
		/// Adds the kill.
		/// </summary>
		/// <param name='a_player'>
		/// Player who was killed.
		/// </param>
		public void addKill (Player a_player)
		{
			m_killList.Add (a_player);
			RemoveTime = Time.time + KILL_STREAK_DURATION;
			Changed = true;
		}

		public void hasPrintedItsMessage ()
		{
			Changed = false;
		}

		public int getStreakLength ()
		{
			return m_killList.Count;
		}

		public bool isEligibleForVendettaAchievement ()
		{
			if (!m_hasAwardedVendetta && m_killList.Count >= 3) {
				//finds if there is three kills in a row that have the same target
				int i = m_killList.Count - 1;
				int j = 0;
				Player kill = null;
				for (; i >= 0; i--) {
					if (kill == m_killList [i]) {
						j++;
					} else {
						j = 1;
						kill = m_killList [i];
					}
					if (j >= 3) {
						m_hasAwardedVendetta = true;
						return true;
					}
				}
			}
			return false;
		}
		private bool m_hasAwardedVendetta = false;
		private List<Player> m_killList = new List<Player> ();
	}

	public KillStreakManager ()
	{
	}

	/// <summary>
	/// Updates the the kill streaks. Should be called every frame.
	/// </summary>
	public void update ()
	{
		int i = 0;
		while (i < m_killStreaks.Count) {
			if (m_killStreaks [i].Changed) {
				int length = m_killStreaks [i].getStreakLength ();
				Player player = m_killStreaks [i].Player;

				if (length == 2) {
					Debug.Log (player + " DOUBLE KILL!");
				} else if (length == 3) {
					Debug.Log (player + " TRIPLE KILL!");
				} else if (length == 4) {
					Debug.Log (player + " ULTRA KILL!");
				} else if (length >= 5) {
					Debug.Log (player + " RAMPAGE!");
				}

				m_killStreaks [i].hasPrintedItsMessage ();
			} else if (m_killStreaks [i].RemoveTime < Time.time) {
				m_killStreaks.RemoveAt (i);
				continue;
			}
			i++;
		}

		for (int j = 0; j < m_overallKillStreaks.Count; j++) {
			if (m_overallKillStreaks [j].Changed) {
				int length = m_overallKillStreaks [j].getStreakLength ();
				Player player = m_overallKillStreaks [j].Player;
				if (length == 3) {
					Debug.Log (player + " KILLING SPREE!");
				} else if (length == 4) {
					Debug.Log (player + " DOMINATING!");
				} else if (length == 5) {
					Debug.Log (player + " MEGA KILL!");
				} else if (length == 6) {
					Debug.Log (player + " UNSTOPPABLE!");
				} else if (length == 7) {
					Debug.Log (player + " WICKED SICK!");
				} else if (length == 8) {
					Debug.Log (player + " MONSTER KILL!");
				} else if (length == 9) {
					Debug.Log (player + " GODLIKE!");
				} else if (length >= 10) {
					Debug.Log (player + " BEYOND GODLIKE!");
				}

				m_overallKillStreaks [j].hasPrintedItsMessage ();
			}
		}
	}

	public void onPlayerKill (Player a_killer, Player a_killed)
	{
		if (a_killer == a_killed)
			return;
		
		KillStreakEntry killStreak = m_killStreaks.Find (x => x.Player == a_killer);
		if (killStreak != null)
			killStreak.addKill (a_killed);
		else if (a_killer != null)
			m_killStreaks.Add (new KillStreakEntry (a_killer, a_killed));

		killStreak = m_overallKillStreaks.Find (x => x.Player == a_killer);
		//Only host will show messages but all will record the streaks so that it is thier until a change of host.
		if (killStreak != null) {
			killStreak.addKill (a_killed);
			
			if (PhotonNetwork.isMasterClient
                && SteamManager.IsInitialized
			    && killStreak.isEligibleForVendettaAchievement ()) {
				if (a_killer.photonView.isMine
					)
					SteamManager.Stats.awardVendetta ();
				else
					SteamManager.Instance.photonView.RPC ("awardVendetta", a_killer.photonView.owner);
			}
		} else if (a_killer != null)
			m_overallKillStreaks.Add (new KillStreakEntry (a_killer, a_killed));
		m_overallKillStreaks.RemoveAll (x => x.Player == a_killed);
	}


	public const float KILL_STREAK_DURATION = 10.0f;



//////////////private
	/// <summary>
	/// Contains the most recent kills of all players. These are contained in KillStreakEntries. the will be removed after KILLSTREAK_DURATION.
	/// </summary>
	private List<KillStreakEntry> m_killStreaks = new List<KillStreakEntry> ();
	/// <summary>
	/// Contains every player's all time kill streaks. These are contained in KillStreakEntries. The entries are only removed if the
	/// the a player instance is destroyed.
	/// </summary>
	private List<KillStreakEntry> m_overallKillStreaks = new List<KillStreakEntry> ();
}
