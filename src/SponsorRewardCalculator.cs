using System;
using UnityEngine;

/// <summary>
/// Computes and pays the sponsor win reward. Either passive income over a number of minutes or a
/// level-scaled base amount is used, both times the difficulty multiplier.
/// </summary>
[Serializable]
public class SponsorRewardCalculator
{
    private PlayerData playerData => GameManager.PlayerData;

    private GameConfigSponsorGame sponsorGameConfig =>
        GameManager.GameConfigSponsorGame;

    private GameConfigBits bitsConfig => GameManager.GameConfigBits;

    private GameConfigPassiveEquipmentBonuses equipmentConfig =>
        GameManager.GameConfigPassiveEquipmentBonuses;

    private GameConfigExperience xpConfig => GameManager.GameConfigExperience;

    public bool GiveRewards(
        ClickTargetGame clickTargetGame,
        string sponsorName,
        Sprite sponsorIcon,
        SponsorGameAnimation gameAnimation,
        SponsorRewardPopup rewardPopup = null
    )
    {
        // Calculates sponsor level (levelling up handled by ClickTargetGame)
        int sponsorLevel = playerData.GetSponsorLevel(sponsorName);

        // Get reward multiplier from config based on difficulty and whether it's first time
        float rewardMultiplier = clickTargetGame.GetRewardMultiplier();

        // Determine if this is the first time winning (level 0 = does not exist)
        // Initialize sponsor if not already initialized (e.g., when first level 1 unlocked)
        bool wasRelationshipStarting = sponsorLevel == 0;
        // A first win creates the relationship with 0 progress, and the reward is then computed as
        // level 1. The return value reports that this happened.
        if (sponsorLevel == 0)
        {
            playerData.UpgradeSponsorRelationship(sponsorName, 0f);
            sponsorLevel = 1;
        }

        // Both amounts are rounded to the nearest int. In passive mode, for example, 2 bits/s over
        // 5 minutes at multiplier 1.5 gives 2 * 60 * 5 * 1.5 = 900.
        int totalBits;
        int totalClicks;

        // Calculate rewards based on config setting
        if (sponsorGameConfig.UsePassiveBasedRewards)
        {
            // Calculate rewards based on passive income rate

            // Calculate bits per second from all sources
            float bitsPerSecond = CalculatePassiveBitsPerSecond();
            // Calculate clicks per second from all sources
            float clicksPerSecond = CalculatePassiveClicksPerSecond();

            // Calculate rewards: passive rate * seconds * multipliers
            totalBits = Mathf.RoundToInt(
                bitsPerSecond
                    * 60
                    * sponsorGameConfig.MinutesOfPassiveBits
                    * rewardMultiplier
            );

            totalClicks = Mathf.RoundToInt(
                clicksPerSecond
                    * 60
                    * sponsorGameConfig.MinutesOfPassiveClicks
                    * rewardMultiplier
            );
        }
        else
        {
            // Calculate rewards based on base rewards with level scaling
            float levelScaling =
                1f
                + (
                    sponsorGameConfig.SponsorLevelRewardBonus
                    * (sponsorLevel - 1)
                );

            // Calculate rewards: base * level scaling * difficulty multiplier
            totalBits = Mathf.RoundToInt(
                sponsorGameConfig.BaseRewardBits * levelScaling * rewardMultiplier
            );

            // levelScaling = 1 + bonus * (level - 1). For example, bonus 0.1 at level 3 gives 1.2,
            // and 100 base clicks at multiplier 2 then gives 240.
            totalClicks = Mathf.RoundToInt(
                sponsorGameConfig.BaseRewardClicks
                    * levelScaling
                    * rewardMultiplier
            );
        }

        // Currency is added before any display, so rewards are paid even when neither a popup nor
        // an animation is assigned.
        Currency.AddBits(totalBits);
        Currency.AddClicks(totalClicks);

        // Show reward popup to the player
        if (rewardPopup != null)
        {
            // When a popup exists, the animator fallback below is skipped here. The popup triggers
            // the animation itself.
            rewardPopup.ShowReward(
                sponsorIcon,
                sponsorLevel,
                totalBits,
                totalClicks
            );
            // True if sponsor level 1 is attained
            return wasRelationshipStarting;
        }

        // If there's no popup, fallback to the animator
        if (gameAnimation != null)
        {
            gameAnimation.PlayRewardPopupAnimation(
                sponsorIcon,
                totalBits,
                totalClicks
            );
        }

        // True if sponsor level 1 is attained
        return wasRelationshipStarting;
    }

    /// <summary>
    /// Rebuilds the passive bits rate from config and player levels instead of reading live income.
    /// The result is bits per tick divided by the tick interval.
    /// </summary>
    private float CalculatePassiveBitsPerSecond()
    {
        // Calculate base passive bits per game tick (deterministic)
        int playerLevel = playerData.Level;
        // Calculate derived base bits per tick from config: BitsPerTick = BaseBits + BaseBits * BitsGrowthRate * (Level-1)
        float baseBitsPerTick =
            bitsConfig.BaseBits
            * (1 + bitsConfig.BitsGrowthRate * (playerLevel - 1));

        // Calculate sponsor bits per tick from player data (deterministic)
        float sponsorBits = 0f;
        // A null list counts as no sponsors.
        if (playerData.SponsorRelationships != null)
        {
            foreach (SponsorRelationship sponsor in playerData.SponsorRelationships)
            {
                // Only count sponsors that are at least level 1
                if (sponsor.level >= 1)
                {
                    // Calculate derived base bits per tick from config to avoid circular dependency:
                    // SponsorBitsPerTick = SponsorBaseBits + SponsorBaseBits * SponsorBitsGrowthRate * (Level-1)
                    sponsorBits += bitsConfig.SponsorBaseBits
                        * (
                            1
                            + bitsConfig.SponsorBitsGrowthRate
                                * (sponsor.level - 1)
                        );
                }
            }
        }

        // Calculate passive income bonuses from equipment (deterministic)
        float monitorBits =
            equipmentConfig.MonitorPassiveBitsBonus
            * (playerData.MonitorLevel - 1);

        // Calculate total bits per game tick
        float totalBitsPerGameTick =
            bitsConfig.BasePassiveBits + baseBitsPerTick + sponsorBits + monitorBits;

        // Calculate base update interval
        float updateInterval = bitsConfig.BaseBitsUpdateInterval;

        // Apply microphone reduction (deterministic)
        float microphoneReduction =
            (playerData.MicrophoneLevel
                * equipmentConfig.MicrophoneBitsGenerationBonus)
            - equipmentConfig.MicrophoneBitsGenerationBonus;
        // The reduction is (micLevel - 1) * bonus, and the interval never drops below 0.1 s, so
        // the division stays positive. For example, interval 1, bonus 0.1 and mic level 4 give 0.7
        // s, and 7 bits per tick then give 10 bits/s.
        updateInterval = Mathf.Max(0.1f, updateInterval - microphoneReduction);

        // Return bits per second
        return totalBitsPerGameTick / updateInterval;
    }

    /// <summary>
    /// Unlike the bits rate, gear counts full levels here, so level 1 gear already adds experience.
    /// </summary>
    private float CalculatePassiveClicksPerSecond()
    {
        // Calculate base experience gain from config
        float experienceGainRate = xpConfig.ExperienceGainRate;

        // Add bonus from equipment (deterministic)
        int totalEquipmentLevels =
            playerData.MonitorLevel
            + playerData.KeyboardLevel
            + playerData.MouseLevel
            + playerData.MicrophoneLevel
            + playerData.HeadsetLevel
            + playerData.CameraLevel;
        experienceGainRate += totalEquipmentLevels * xpConfig.ExperiencePerEquipment;

        // Add bonus from sponsors (deterministic)
        if (playerData.SponsorRelationships != null)
        {
            int totalSponsorLevels = 0;
            foreach (SponsorRelationship sponsor in playerData.SponsorRelationships)
            {
                // Only count sponsors that are at least level 1
                if (sponsor.level >= 1)
                {
                    // Sponsors below level 1 are ignored, so not-yet-won sponsors add nothing.
                    totalSponsorLevels += sponsor.level;
                }
            }
            experienceGainRate += totalSponsorLevels * xpConfig.ExperiencePerSponsor;
        }

        // Add bonus from headset (deterministic)
        float headsetBonus =
            playerData.HeadsetLevel * equipmentConfig.HeadsetExperienceBonus;

        // The headset counts twice: once in the summed gear levels and again through its own
        // bonus.
        experienceGainRate += headsetBonus;

        // Return clicks per second (dividing by 10 to avoid large numbers)
        return experienceGainRate * 0.1f;
    }
}
