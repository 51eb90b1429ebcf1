using UnityEngine;

/// <summary>
/// Reads the sponsor level and gear levels from GameManager on every call and keeps no state, so
/// each game is configured from current player data.
/// </summary>
public class SponsorDifficultyConfigurator
{
    private PlayerData playerData => GameManager.PlayerData;
    private GameConfigMinigameEquipmentBonuses minigameEquipmentBonuses =>
        GameManager.GameConfigMinigameEquipmentBonuses;
    private GameConfigMinigameDifficulties minigameDifficulties =>
        GameManager.GameConfigMinigameDifficulties;

    /// <summary>
    /// Configure ClickTargetGame difficulty based on sponsor level
    /// Difficulty scales: Easy (up to 3), Medium (4-6), Hard (7-8), Extreme (9+)
    /// </summary>
    public void ConfigureMinigameDifficulty(
        ClickTargetGame clickTargetGame,
        string sponsorName
    )
    {
        // Get current sponsor level
        int sponsorLevel = playerData.GetSponsorLevel(sponsorName);

        // Determine difficulty category based on sponsor level
        ClickTargetGame.Difficulty difficulty;
        // Level 0 (sponsor not yet won) and any lower value fall into Easy. The bands are 0–3
        // Easy, 4–6 Medium, 7–8 Hard and 9+ Extreme, so the summary above must change with these
        // bounds.
        if (sponsorLevel <= 3)
        {
            difficulty = ClickTargetGame.Difficulty.Easy;
        }
        else if (sponsorLevel <= 6)
        {
            difficulty = ClickTargetGame.Difficulty.Medium;
        }
        else if (sponsorLevel <= 8)
        {
            difficulty = ClickTargetGame.Difficulty.Hard;
        }
        else
        {
            difficulty = ClickTargetGame.Difficulty.Extreme;
        }

        // Get scriptable object for the selected difficulty
        GameConfigMinigameDifficulty difficultyConfig = difficulty switch
        {
            ClickTargetGame.Difficulty.Easy => minigameDifficulties.Easy,
            ClickTargetGame.Difficulty.Medium => minigameDifficulties.Medium,
            ClickTargetGame.Difficulty.Hard => minigameDifficulties.Hard,
            ClickTargetGame.Difficulty.Extreme => minigameDifficulties.Extreme,
            _ => minigameDifficulties.Medium,
        };

        // Apply difficulty configuration to ClickTargetGame
        clickTargetGame.SetDifficulty(
            difficulty,
            minigameDifficulties.Base,
            difficultyConfig
        );

        // Apply equipment bonuses to minigame
        ApplyEquipmentBonuses(clickTargetGame);
    }

    /// <summary>
    /// Apply equipment bonuses to ClickTargetGame
    /// </summary>
    private void ApplyEquipmentBonuses(ClickTargetGame clickTargetGame)
    {
        // Calculate equipment bonuses from player data
        float extraTargetsBonus = Mathf.Max(
            0f,
            minigameEquipmentBonuses.MonitorAdditionalTargetsPerLevel
                * (playerData.MonitorLevel - 1)
        );

        // Every gear bonus follows the monitor's pattern, perLevel * (level - 1), clamped at 0.
        // Level 1 gives nothing, and level 0 gives 0 rather than a negative. For example, 0.5 per
        // level at level 4 gives 1.5.
        float bonusPointsPerTarget = Mathf.Max(
            0f,
            minigameEquipmentBonuses.MouseBonusTargetPointsPerLevels
                * (playerData.MouseLevel - 1)
        );

        float bonusPointsPerSecond = Mathf.Max(
            0f,
            minigameEquipmentBonuses
                    .KeyboardBonusPassivePointsPerLevel
                * (playerData.KeyboardLevel - 1)
        );

        float gameTimeBonus = Mathf.Max(
            0f,
            minigameEquipmentBonuses.MicrophoneBonusGametimePerLevel
                * (playerData.MicrophoneLevel - 1)
        );

        // The target cap comes from config only and does not grow with the monitor level. The game
        // receives it next to the monitor bonus.
        float targetZoomBonus = Mathf.Max(
            0f,
            minigameEquipmentBonuses.HeadsetBonusTargetSizePerLevel
                * (playerData.HeadsetLevel - 1)
        );

        // Get maximum target cap with Monitor bonuses
        int maxTargetsSpawned = minigameEquipmentBonuses.MonitorMaxAdditionalTargets;

        // Apply all equipment bonuses to the minigame
        clickTargetGame.ApplyEquipmentBonuses(
            extraTargetsBonus,
            bonusPointsPerTarget,
            bonusPointsPerSecond,
            gameTimeBonus,
            targetZoomBonus,
            maxTargetsSpawned
        );
    }
}
