// Stand-in for Steamworks.NET's value types (CSteamID, AppId_t, CGameID, EResult, callback structs), written from the game's callers.
namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public static explicit operator CSteamID(ulong id) { return new CSteamID(id); }
        public static explicit operator ulong(CSteamID id) { return id.m_SteamID; }
        public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
        public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
        public override bool Equals(object other) { return other is CSteamID o && o.m_SteamID == m_SteamID; }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public static readonly AppId_t Invalid = new AppId_t(0);
        public AppId_t(uint id) { m_AppId = id; }
        public static explicit operator AppId_t(uint id) { return new AppId_t(id); }
        public static explicit operator uint(AppId_t id) { return id.m_AppId; }
    }

    public struct CGameID
    {
        public ulong m_GameID;
        public CGameID(ulong id) { m_GameID = id; }
        public CGameID(AppId_t app) { m_GameID = app.m_AppId; }
        public static explicit operator ulong(CGameID id) { return id.m_GameID; }
        public override string ToString() { return m_GameID.ToString(); }
    }

    public enum EResult { k_EResultOK = 1, k_EResultFail = 2 }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public bool m_bGroupAchievement;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }
}
