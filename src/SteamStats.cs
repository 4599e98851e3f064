using Steamworks;
using UnityEngine;
using Achievement = SteamAchievement.Achievement;

/// <summary>
/// The local user's achievements and the stats behind the counting ones: each count is the Steam stat named
/// like its achievement without "ACH_" (Steam unlocks those achievements from the stats).
/// </summary>
public class SteamStats
{
    /// <summary>
    /// Name of the Steam stat holding the index of the mech the user played last.
    /// </summary>
    public const string LAST_MECH_STAT = "LAST_MECH_USED";

    /// <summary>Unlocks the Euthanasia achievement.</summary>
    public void awardEuthanasia() { unlock(Achievement.ACH_EUTHANASIA); }
    /// <summary>Unlocks the Killer achievement.</summary>
    public void awardKiller() { unlock(Achievement.ACH_KILLER); }
    /// <summary>Unlocks the Support achievement.</summary>
    public void awardSupport() { unlock(Achievement.ACH_SUPPORT); }
    /// <summary>Unlocks the Vendetta achievement.</summary>
    public void awardVendetta() { unlock(Achievement.ACH_VENDETTA); }
    /// <summary>Unlocks the Volt Bringer achievement.</summary>
    public void awardVoltBringer() { unlock(Achievement.ACH_VOLT_BRINGER); }
    /// <summary>Unlocks the Quantum Pusher achievement.</summary>
    public void awardQuantumPusher() { unlock(Achievement.ACH_QUANTUM_PUSHER); }
    /// <summary>Counts one more of the user's shield blocks.</summary>
    public void incrementShieldBlocks() { increment(Achievement.ACH_SHIELD_BLOCKS); }
    /// <summary>Counts one more of the user's destroyed projectiles.</summary>
    public void incrementDestroyedProjectiles() { increment(Achievement.ACH_DESTROYED_PROJECTILES); }
    /// <summary>Counts one more of the user's mine kills.</summary>
    public void incrementMineKills() { increment(Achievement.ACH_KILLS_WEAPON_MINES); }
    /// <summary>Counts one more of the user's destroyed buildings.</summary>
    public void incrementDestroyedBuildings() { increment(Achievement.ACH_DESTROYED_BUILDINGS); }

    /// <summary>
    /// The index (0 to 3) of the mech the user played last.
    /// </summary>
    public int getLastMechUsed()
    {
        int mech;
        SteamUserStats.GetStat(LAST_MECH_STAT, out mech);
        return Mathf.Clamp(mech, 0, 3);
    }

    private void unlock(Achievement a_achievement)
    {
        SteamUserStats.SetAchievement(a_achievement.ToString());
        SteamUserStats.StoreStats();
    }

    private void increment(Achievement a_achievement)
    {
        string stat = a_achievement.ToString().Substring("ACH_".Length);
        int count;
        SteamUserStats.GetStat(stat, out count);
        SteamUserStats.SetStat(stat, count + 1);
        SteamUserStats.StoreStats();
    }
}
