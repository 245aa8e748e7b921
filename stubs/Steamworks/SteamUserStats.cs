// Stand-in for Steamworks.SteamUserStats (Steamworks.NET): stats and achievements kept in memory.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    /// <summary>
    /// The user's stats and unlocked achievements, kept in memory; every call succeeds.
    /// Unknown stats read as 0. Cleared on engine reset.
    /// </summary>
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> _intStats = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> _floatStats = new Dictionary<string, float>();
        private static readonly HashSet<string> _achievements = new HashSet<string>();

        static SteamUserStats()
        {
            EngineLoop.Resetting += () =>
            {
                _intStats.Clear();
                _floatStats.Clear();
                _achievements.Clear();
            };
        }

        public static bool RequestCurrentStats()
        {
            return true;
        }

        public static bool StoreStats()
        {
            return true;
        }

        /// <summary>
        /// Int and float stats are stored apart, so a name set as int reads 0 through the float
        /// overload; Steam instead returns false for a missing stat or a type mismatch.
        /// </summary>
        public static bool GetStat(string pchName, out int pData)
        {
            _intStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            _floatStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            _intStats[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            _floatStats[pchName] = fData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = _achievements.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            _achievements.Add(pchName);
            return true;
        }
    }
}
