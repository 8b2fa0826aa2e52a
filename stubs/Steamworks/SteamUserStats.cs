// Stand-in for Steamworks.NET (Steamworks.SteamUserStats): the user's stats and achievements in an in-memory
// store that lasts the run. Values are read after RequestCurrentStats and reach the store with StoreStats.
// The store's schema declares no achievements unless the tests define some, so achievement look-ups fail
// as Steam's do for unregistered names; any stat name holds an int that starts at 0.
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamUserStats
    {
        // Achievement API name -> its display name and description (the schema).
        internal static readonly Dictionary<string, (string name, string desc)> s_Schema = new Dictionary<string, (string, string)>();
        internal static readonly Dictionary<string, int> s_Stored = new Dictionary<string, int>();
        internal static readonly HashSet<string> s_StoredAchieved = new HashSet<string>();
        static readonly Dictionary<string, int> s_Stats = new Dictionary<string, int>();
        static readonly HashSet<string> s_Achieved = new HashSet<string>();
        static bool s_Received;

        static ulong GameID { get { return (ulong)new CGameID(SteamUtils.GetAppID()); } }

        internal static void Reset()
        {
            s_Schema.Clear();
            s_Stored.Clear();
            s_StoredAchieved.Clear();
            s_Stats.Clear();
            s_Achieved.Clear();
            s_Received = false;
        }

        public static bool RequestCurrentStats()
        {
            s_Stats.Clear();
            foreach (var kv in s_Stored) s_Stats[kv.Key] = kv.Value;
            s_Achieved.Clear();
            s_Achieved.UnionWith(s_StoredAchieved);
            s_Received = true;
            SteamAPI.Post(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (!s_Received) return false;
            s_Stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!s_Received) return false;
            s_Stats[pchName] = nData;
            return true;
        }

        public static bool StoreStats()
        {
            if (!s_Received) return false;
            foreach (var kv in s_Stats) s_Stored[kv.Key] = kv.Value;
            SteamAPI.Post(new UserStatsStored_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            foreach (var name in s_Achieved.Except(s_StoredAchieved).ToList())
            {
                s_StoredAchieved.Add(name);
                SteamAPI.Post(new UserAchievementStored_t { m_nGameID = GameID, m_rgchAchievementName = name });
            }
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!s_Received || !s_Schema.ContainsKey(pchName)) return false;
            pbAchieved = s_Achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!s_Received || !s_Schema.ContainsKey(pchName)) return false;
            s_Achieved.Add(pchName);
            return true;
        }

        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            if (!s_Schema.TryGetValue(pchName, out var a)) return "";
            return pchKey == "name" ? a.name : pchKey == "desc" ? a.desc : "";
        }

        // Clears the stats (and the achievements too if asked) and stores the result at once.
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (!s_Received) return false;
            s_Stats.Clear();
            s_Stored.Clear();
            if (bAchievementsToo)
            {
                s_Achieved.Clear();
                s_StoredAchieved.Clear();
            }
            SteamAPI.Post(new UserStatsStored_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            return true;
        }
    }
}
