/*
 * A singleton that survives scene loads and starts the Steamworks.NET API once, in Awake. It pumps
 * the API's callbacks every frame from Update and shuts it down on quit. isSteamInitialized gates
 * every call, so without Steam the queries give false, zero percent, the id itself or an empty
 * string and never touch the API.
 */
using Steamworks;
using UnityEngine;

/// <summary>
/// The game's door to Steam achievements. Calls are refused while the Steam API is not running.
/// </summary>
public class SteamAchievementManager : MonoBehaviour
{
    public static SteamAchievementManager Instance { get; private set; }

    private bool isSteamInitialized;

    private void Awake()
    {
        // Singleton pattern
        if (Instance != null && Instance != this)
        {
            // A second copy destroys its whole GameObject and returns before Init, so
            // SteamAPI.Init runs only for the first instance.
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        isSteamInitialized = SteamAPI.Init();
        if (!isSteamInitialized)
        {
            Debug.LogWarning("[SteamAchievementManager] Steam is not running; achievements are off.");
        }
    }

    private void Update()
    {
        if (isSteamInitialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    private void OnApplicationQuit()
    {
        if (isSteamInitialized)
        {
            SteamAPI.Shutdown();
            isSteamInitialized = false;
        }
    }

    /// <summary>
    /// Sets and stores the achievement. An achievement already unlocked is left as it is.
    /// </summary>
    public bool UnlockAchievement(string achievementId)
    {
        // Gives false both when Steam is off and when the achievement is already set, so false
        // here does not always mean failure.
        if (!isSteamInitialized || IsAchievementUnlocked(achievementId))
        {
            return false;
        }

        // Because of &&, StoreStats, which commits the change, runs only after SetAchievement
        // succeeds. unlocked is true only when both calls return true.
        bool unlocked = SteamUserStats.SetAchievement(achievementId) && SteamUserStats.StoreStats();
        Debug.Log($"[SteamAchievementManager] Unlocked {achievementId}: {unlocked}");
        return unlocked;
    }

    public bool IsAchievementUnlocked(string achievementId)
    {
        // An unknown id also gives false: GetAchievement's own false short-circuits the check
        // before achieved is read.
        return isSteamInitialized && SteamUserStats.GetAchievement(achievementId, out bool achieved) && achieved;
    }

    public bool GetAchievementUnlockPercentage(string achievementId, out float percent)
    {
        percent = 0f;
        return isSteamInitialized && SteamUserStats.GetAchievementAchievedPercent(achievementId, out percent);
    }

    public bool ClearAchievement(string achievementId)
    {
        return isSteamInitialized && SteamUserStats.ClearAchievement(achievementId) && SteamUserStats.StoreStats();
    }

    public string GetAchievementDisplayName(string achievementId)
    {
        return isSteamInitialized ? SteamUserStats.GetAchievementDisplayAttribute(achievementId, "name") : achievementId;
    }

    public string GetAchievementDescription(string achievementId)
    {
        return isSteamInitialized ? SteamUserStats.GetAchievementDisplayAttribute(achievementId, "desc") : string.Empty;
    }

    public void ResetAllAchievements()
    {
        if (isSteamInitialized)
        {
            // The true argument resets achievements as well as stats, and StoreStats then commits
            // the reset.
            SteamUserStats.ResetAllStats(true);
            SteamUserStats.StoreStats();
        }
    }
}
