using Steamworks;
using UnityEngine;
using Achievement = SteamAchievement.Achievement;

/// <summary>
/// Connects the game to Steam when Steam is running: the user's id and name, stats and achievements.
/// One persistent instance; its RPCs let the master award a player's achievements on that player's client.
/// </summary>
public class SteamManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Whether Steam is running and the manager is connected to it.
    /// </summary>
    public static bool IsInitialized { get; private set; }

    /// <summary>
    /// The Steam id of the local user.
    /// </summary>
    public static ulong UserId { get; private set; }

    public static SteamManager Instance { get; private set; }

    /// <summary>
    /// The local user's Steam stats and achievements (null without Steam).
    /// </summary>
    public static SteamStats Stats { get; private set; }

    private Callback<UserStatsReceived_t> m_statsReceived;

    public void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        IsInitialized = SteamAPI.Init();
        if (!IsInitialized)
        {
            Debug.Log("Steam is not running, playing without Steam");
            return;
        }
        UserId = SteamUser.GetSteamID().m_SteamID;
        Stats = new SteamStats();
        m_statsReceived = Callback<UserStatsReceived_t>.Create(onUserStatsReceived);
        SteamUserStats.RequestCurrentStats();
    }

    /// <summary>
    /// Logs the local player in under the Steam name.
    /// </summary>
    public void Start()
    {
        LocalPlayerProfile profile = FindObjectOfType<LocalPlayerProfile>();
        if (IsInitialized && profile != null)
            profile.attemptToLoginThroughSteam();
    }

    public void Update()
    {
        if (IsInitialized)
            SteamAPI.RunCallbacks();
    }

    public void OnApplicationQuit()
    {
        if (IsInitialized)
            SteamAPI.Shutdown();
        IsInitialized = false;
    }

    private void onUserStatsReceived(UserStatsReceived_t a_result)
    {
        LocalPlayerProfile profile = FindObjectOfType<LocalPlayerProfile>();
        if (profile != null)
            profile.steamStatsUpdated();
    }

    [RPC] public void awardEuthanasia() { if (IsInitialized) Stats.awardEuthanasia(); }
    [RPC] public void awardKiller() { if (IsInitialized) Stats.awardKiller(); }
    [RPC] public void awardSupport() { if (IsInitialized) Stats.awardSupport(); }
    [RPC] public void awardVendetta() { if (IsInitialized) Stats.awardVendetta(); }
    [RPC] public void awardVoltBringer() { if (IsInitialized) Stats.awardVoltBringer(); }
    [RPC] public void awardQuantumPusher() { if (IsInitialized) Stats.awardQuantumPusher(); }
    [RPC] public void incrementShieldBlocks() { if (IsInitialized) Stats.incrementShieldBlocks(); }
    [RPC] public void incrementDestroyedProjectiles() { if (IsInitialized) Stats.incrementDestroyedProjectiles(); }
    [RPC] public void incrementMineKills() { if (IsInitialized) Stats.incrementMineKills(); }
    [RPC] public void incrementDestroyedBuildings() { if (IsInitialized) Stats.incrementDestroyedBuildings(); }

    /// <summary>
    /// The local user's achievements and the stats behind the counting ones: each count is the Steam stat named
    /// like its achievement without "ACH_" (Steam unlocks those achievements from the stats).
    /// </summary>
    public class SteamStats
    {
        public const string LAST_MECH_STAT = "LAST_MECH_USED";

        public void awardEuthanasia() { unlock(Achievement.ACH_EUTHANASIA); }
        public void awardKiller() { unlock(Achievement.ACH_KILLER); }
        public void awardSupport() { unlock(Achievement.ACH_SUPPORT); }
        public void awardVendetta() { unlock(Achievement.ACH_VENDETTA); }
        public void awardVoltBringer() { unlock(Achievement.ACH_VOLT_BRINGER); }
        public void awardQuantumPusher() { unlock(Achievement.ACH_QUANTUM_PUSHER); }
        public void incrementShieldBlocks() { increment(Achievement.ACH_SHIELD_BLOCKS); }
        public void incrementDestroyedProjectiles() { increment(Achievement.ACH_DESTROYED_PROJECTILES); }
        public void incrementMineKills() { increment(Achievement.ACH_KILLS_WEAPON_MINES); }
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
}
