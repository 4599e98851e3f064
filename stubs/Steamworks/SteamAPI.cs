// Stand-in for Steamworks.NET's SteamAPI, SteamUser, SteamFriends, SteamUserStats, SteamUtils and Callback<T>:
// a local Steam client named by the environment variable STEAM_USER, stats and achievements kept in memory.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static string user;
        internal static readonly Queue<object> pending = new Queue<object>();
        internal static readonly List<Action<object>> listeners = new List<Action<object>>();

        public static bool Init()
        {
            string name = Environment.GetEnvironmentVariable("STEAM_USER");
            user = string.IsNullOrEmpty(name) ? null : name;
            return user != null;
        }

        public static void Shutdown()
        {
            user = null;
            pending.Clear();
        }

        public static void RunCallbacks()
        {
            while (pending.Count > 0)
            {
                object data = pending.Dequeue();
                foreach (Action<object> listener in listeners.ToArray())
                    listener(data);
            }
        }

        internal static bool running { get { return user != null; } }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            if (!SteamAPI.running)
                return new CSteamID(0);
            // The account number is a hash of the user name, so the same STEAM_USER always gives
            // the same id, while Steam assigns account numbers itself.
            uint account = 2166136261;
            foreach (char c in SteamAPI.user)
                account = (account ^ c) * 16777619;
            // individual account, public universe, desktop instance
            return new CSteamID(0x0110000100000000UL | account);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return SteamAPI.running ? SteamAPI.user : ""; }
    }

    public static class SteamUtils
    {
        internal static AppId_t GetAppID()
        {
            uint id;
            uint.TryParse(Environment.GetEnvironmentVariable("SteamAppId"), out id);
            return new AppId_t(id);
        }
    }

    public static class SteamUserStats
    {
        static readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();
        static readonly HashSet<string> m_achieved = new HashSet<string>();

        static ulong gameId { get { return SteamUtils.GetAppID().m_AppId; } }

        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.running)
                return false;
            SteamAPI.pending.Enqueue(new UserStatsReceived_t { m_nGameID = gameId, m_eResult = EResult.k_EResultOK, m_steamIDUser = SteamUser.GetSteamID() });
            return true;
        }

        public static bool StoreStats()
        {
            if (!SteamAPI.running)
                return false;
            SteamAPI.pending.Enqueue(new UserStatsStored_t { m_nGameID = gameId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool GetStat(string name, out int data)
        {
            m_ints.TryGetValue(name, out data);
            // Any name is accepted: an unknown stat reads as 0 and the call returns true while
            // running, while Steam returns false for a stat the app does not define.
            return SteamAPI.running;
        }

        public static bool SetStat(string name, int data)
        {
            if (!SteamAPI.running)
                return false;
            m_ints[name] = data;
            Console.WriteLine("[Steam] stat " + name + " = " + data);
            return true;
        }

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = m_achieved.Contains(name);
            return SteamAPI.running;
        }

        public static bool SetAchievement(string name)
        {
            if (!SteamAPI.running)
                return false;
            if (m_achieved.Add(name))
                Console.WriteLine("[Steam] achievement " + name + " set");
            return true;
        }
    }

    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        DispatchDelegate m_func;
        readonly Action<object> m_listener;

        internal Callback(DispatchDelegate func)
        {
            m_listener = data => { if (data is T t && m_func != null) m_func(t); };
            Register(func);
        }

        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }

        internal void Register(DispatchDelegate func)
        {
            m_func = func;
            if (!SteamAPI.listeners.Contains(m_listener))
                SteamAPI.listeners.Add(m_listener);
        }
    }
}
