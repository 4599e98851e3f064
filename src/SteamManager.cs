using Steamworks;
using UnityEngine;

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

    /// <summary>
    /// The persistent manager (null before its Awake).
    /// </summary>
    public static SteamManager Instance { get; private set; }

    /// <summary>
    /// The local user's Steam stats and achievements (null without Steam).
    /// </summary>
    public static SteamStats Stats { get; private set; }

    private Callback<UserStatsReceived_t> m_statsReceived;

    /// <summary>
    /// Keeps a single manager across levels and connects to Steam if it runs.
    /// </summary>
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

    /// <summary>
    /// Delivers Steam's callbacks.
    /// </summary>
    public void Update()
    {
        if (IsInitialized)
            SteamAPI.RunCallbacks();
    }

    /// <summary>
    /// Disconnects from Steam.
    /// </summary>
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

    /// <summary>Unlocks the Euthanasia achievement of the local user.</summary>
    [RPC] public void awardEuthanasia() { if (IsInitialized) Stats.awardEuthanasia(); }
    /// <summary>Unlocks the Killer achievement of the local user.</summary>
    [RPC] public void awardKiller() { if (IsInitialized) Stats.awardKiller(); }
    /// <summary>Unlocks the Support achievement of the local user.</summary>
    [RPC] public void awardSupport() { if (IsInitialized) Stats.awardSupport(); }
    /// <summary>Unlocks the Vendetta achievement of the local user.</summary>
    [RPC] public void awardVendetta() { if (IsInitialized) Stats.awardVendetta(); }
    /// <summary>Unlocks the Volt Bringer achievement of the local user.</summary>
    [RPC] public void awardVoltBringer() { if (IsInitialized) Stats.awardVoltBringer(); }
    /// <summary>Unlocks the Quantum Pusher achievement of the local user.</summary>
    [RPC] public void awardQuantumPusher() { if (IsInitialized) Stats.awardQuantumPusher(); }
    /// <summary>Counts one more of the local user's shield blocks.</summary>
    [RPC] public void incrementShieldBlocks() { if (IsInitialized) Stats.incrementShieldBlocks(); }
    /// <summary>Counts one more of the local user's destroyed projectiles.</summary>
    [RPC] public void incrementDestroyedProjectiles() { if (IsInitialized) Stats.incrementDestroyedProjectiles(); }
    /// <summary>Counts one more of the local user's mine kills.</summary>
    [RPC] public void incrementMineKills() { if (IsInitialized) Stats.incrementMineKills(); }
    /// <summary>Counts one more of the local user's destroyed buildings.</summary>
    [RPC] public void incrementDestroyedBuildings() { if (IsInitialized) Stats.incrementDestroyedBuildings(); }
}
