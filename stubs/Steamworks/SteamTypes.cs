// Stand-in for Steamworks.NET's value types (CSteamID, AppId_t, CGameID, EResult, callback structs), written from the game's callers.
namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        internal CSteamID(ulong id) { m_SteamID = id; }
        public static explicit operator CSteamID(ulong id) { return new CSteamID(id); }
        public override bool Equals(object other) { return other is CSteamID o && o.m_SteamID == m_SteamID; }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct AppId_t
    {
        internal uint m_AppId;
        internal AppId_t(uint id) { m_AppId = id; }
    }

    public enum EResult { k_EResultOK = 1 }

    public struct UserStatsReceived_t
    {
        internal ulong m_nGameID;
        internal EResult m_eResult;
        internal CSteamID m_steamIDUser;
    }

    /// <summary>
    /// This struct is internal here, while Steamworks.NET declares it public.
    /// </summary>
    internal struct UserStatsStored_t
    {
        internal ulong m_nGameID;
        internal EResult m_eResult;
    }
}
