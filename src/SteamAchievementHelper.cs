/// <summary>
/// Helper methods for easier achievement integration in game code.
/// </summary>
public static class SteamAchievementHelper
{
    /// <summary>
    /// Quick method to unlock an achievement.
    /// Example usage: SteamAchievementHelper.Unlock(SteamAchievement.unlock_sponsor);
    /// </summary>
    public static bool Unlock(SteamAchievement achievement)
    {
        // The enum member name is the achievement id passed on, so member names must match the ids
        // the manager expects, and renaming a member changes the id.
        return SteamAchievementManager.Instance.UnlockAchievement(achievement.ToString());
    }

    /// <summary>
    /// Check if achievement is unlocked.
    /// Example usage: if (SteamAchievementHelper.IsUnlocked(SteamAchievement.unlock_sponsor)) { ... }
    /// </summary>
    public static bool IsUnlocked(SteamAchievement achievement)
    {
        return SteamAchievementManager.Instance.IsAchievementUnlocked(achievement.ToString());
    }

    /// <summary>
    /// Quick method to get achievement unlock percentage.
    /// </summary>
    public static bool GetUnlockPercentage(SteamAchievement achievement, out float percent)
    {
        // The return value reports whether percent was obtained; percent is meaningful only when
        // it is true.
        return SteamAchievementManager.Instance.GetAchievementUnlockPercentage(achievement.ToString(), out percent);
    }

    /// <summary>
    /// Clear an achievement (for testing).
    /// </summary>
    public static bool Clear(SteamAchievement achievement)
    {
        return SteamAchievementManager.Instance.ClearAchievement(achievement.ToString());
    }

    /// <summary>
    /// Get the display name of an achievement.
    /// </summary>
    public static string GetDisplayName(SteamAchievement achievement)
    {
        return SteamAchievementManager.Instance.GetAchievementDisplayName(achievement.ToString());
    }

    /// <summary>
    /// Get the description of an achievement.
    /// </summary>
    public static string GetDescription(SteamAchievement achievement)
    {
        return SteamAchievementManager.Instance.GetAchievementDescription(achievement.ToString());
    }

    /// <summary>
    /// Reset all achievements (for testing).
    /// </summary>
    public static void ResetAll()
    {
        SteamAchievementManager.Instance.ResetAllAchievements();
    }
}
