// Stand-in for Steamworks.NET (the Steam client, which can't be had here): the calls that the
// game's SteamAchievementManager makes. Achievements are kept in memory while the program runs;
// any name is an achievement, its display name and description are made plain from the name, and
// there are no global percentages offline.
using System.Collections.Generic;
using System.Globalization;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool initialized;

        public static bool Init()
        {
            initialized = true;
            return true;
        }

        public static void RunCallbacks()
        {
        }

        public static void Shutdown()
        {
            initialized = false;
        }
    }

    public static class SteamUserStats
    {
        private static readonly HashSet<string> achieved = new HashSet<string>();

        public static bool SetAchievement(string pchName)
        {
            if (!SteamAPI.initialized || string.IsNullOrEmpty(pchName)) return false;
            achieved.Add(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = SteamAPI.initialized && achieved.Contains(pchName);
            return SteamAPI.initialized && !string.IsNullOrEmpty(pchName);
        }

        public static bool ClearAchievement(string pchName)
        {
            if (!SteamAPI.initialized) return false;
            achieved.Remove(pchName);
            return true;
        }

        public static bool StoreStats() => SteamAPI.initialized;

        /// <summary>Clears every achievement; works whether or not the API is initialised, as tests need.</summary>
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (bAchievementsToo) achieved.Clear();
            return true;
        }

        /// <summary>"name" gives the id in words, "desc" a plain sentence; other keys give "".</summary>
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            string words = (pchName ?? "").Replace('_', ' ');
            if (pchKey == "name") return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(words);
            if (pchKey == "desc") return "Achieved: " + words + ".";
            return "";
        }

        /// <summary>Global percentages come from Steam's servers: offline there are none.</summary>
        public static bool GetAchievementAchievedPercent(string pchName, out float pflPercent)
        {
            pflPercent = 0f;
            return false;
        }
    }
}
