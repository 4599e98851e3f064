/*
 * Wraps one Steam achievement: construction reads its current unlock state from SteamUserStats
 * into a cached flag, unlockAchievement sets it locally and on Steam, and isUnlocked reads the
 * cache.
 */
using UnityEngine;
using Steamworks;

public class SteamAchievement {
  /// <summary>
  /// Member names are passed through ToString as Steam achievement API names, so renaming one
  /// changes which achievement is addressed.
  /// </summary>
  public enum Achievement : int
  {
    ACH_DESTROYED_BUILDINGS,
    ACH_DESTROYED_MECHS,
    ACH_DESTROYED_PROJECTILES,
    ACH_KILLS_WEAPON_MINES,
    ACH_SHIELD_BLOCKS,
    ACH_KILLER,
    ACH_SUPPORT,
    ACH_VOLT_BRINGER,
    ACH_QUANTUM_PUSHER,
    ACH_EUTHANASIA,
    ACH_VENDETTA,
    ACH_DEATH_FROM_ABOVE,
  };

  /// <summary>
  /// Cached unlock state, not re-read from Steam after construction.
  /// </summary>
  private bool m_unlocked;

  public Achievement Id
  {
    get; private set;
  }

  public string Name
  {
    get; private set;
  }

  public string Description
  {
    get; private set;
  }

  public int LockedIcon
  {
    get; private set;
  }

  public int UnlockedIcon
  {
    get; private set;
  }

  public SteamAchievement(Achievement a_achievement, string a_name, int a_icon)
  {
    Id = a_achievement;
    Name = a_name;
    LockedIcon = a_icon;
    UnlockedIcon = a_icon;
    SteamUserStats.GetAchievement(a_achievement.ToString(), out m_unlocked);
    Debug.Log("Creating " + a_name + " " + m_unlocked);
  }

  public SteamAchievement(Achievement a_achievement, string a_name, string a_desc, int a_icon)
  {
    Id = a_achievement;
    Name = a_name;
		Description = a_desc;
    LockedIcon = a_icon;
    UnlockedIcon = a_icon;
    SteamUserStats.GetAchievement(a_achievement.ToString(), out m_unlocked);
  }

  public void unlockAchievement()
  {
    // Without an initialized Steam manager the call does nothing, leaving the cached flag
    // unchanged.
    if (SteamManager.IsInitialized)
    {
      m_unlocked = true;
      SteamUserStats.SetAchievement(Id.ToString());
    }
  }

  public bool isUnlocked()
  {
    return m_unlocked;
  }
}
