/*
 * Listens to player-data, viewer, boost and character-anger events and turns the game state behind
 * them into Steam achievement unlocks through SteamAchievementHelper. Each player-data update runs
 * the equipment, sponsor and appearance checks. Viewer counts, boosts and anger each run their own
 * check. Sponsor checks match the player's relationships by name against the sponsor lists in
 * StreamCategories. Appearance checks compare the save file's unlocked entries with
 * AppearanceManager's item lists. Most entry points finish with CheckAllAchievements, which awards
 * the final achievement only when every other one reports unlocked.
 */
using System;
using UnityEngine;

public class AchievementUnlocker : MonoBehaviour
{
    /// <summary>
    /// Read only by the appearance checks. When it is unassigned, those checks log a warning and
    /// are skipped while the other checks still run.
    /// </summary>
    [SerializeField] private AppearanceManager appearanceManager;
    /// <summary>
    /// This field and the next two are optional: OnEnable and OnDisable skip any that are
    /// unassigned, so the matching achievements are then never checked.
    /// </summary>
    [SerializeField] private ViewerManager viewerManager;
    [SerializeField] private BoostManager boostManager;
    [SerializeField] private CharacterAnimationManager characterAnimationManager;
    
    [Header("Dependencies")]
    private PlayerData playerData => GameManager.PlayerData;
    /// <summary>
    /// Game-wide data is fetched from GameManager on each access instead of being serialized, so
    /// these reflect whatever GameManager holds when they are used.
    /// </summary>
    private GameConfig gameConfig => GameManager.GameConfig;
    private StreamCategories streamCategories => GameManager.StreamCategories;

    private void OnEnable()
    {
        // playerData is read at enable time. If GameManager has no PlayerData yet, this component
        // hears no data updates until it is disabled and enabled again.
        if (playerData != null)
        {
            playerData.OnUpdateData += CheckAchievements;
        }
        
        if (viewerManager != null)
        {
            viewerManager.OnViewersUpdated += CheckViewerAchievements;
        }
        
        if (boostManager != null)
        {
            boostManager.OnBoostApplied += CheckBoostAchievements;
        }
        
        if (characterAnimationManager != null)
        {
            characterAnimationManager.OnAngry += OnCharacterAngry;
        }
    }

    /// <summary>
    /// Removes exactly the handlers OnEnable added, so a disabled component is no longer called
    /// back by event sources that outlive it.
    /// </summary>
    private void OnDisable()
    {
        if (playerData != null)
        {
            playerData.OnUpdateData -= CheckAchievements;
        }
        
        if (viewerManager != null)
        {
            viewerManager.OnViewersUpdated -= CheckViewerAchievements;
        }
        
        if (boostManager != null)
        {
            boostManager.OnBoostApplied -= CheckBoostAchievements;
        }
        
        if (characterAnimationManager != null)
        {
            characterAnimationManager.OnAngry -= OnCharacterAngry;
        }
    }

    /// <summary>
    /// Runs on every player-data update. CheckAllAchievements comes last so it sees any unlocks
    /// made by the three checks before it.
    /// </summary>
    private void CheckAchievements()
    {
        CheckEquipmentAchievements();
        CheckSponsorAchievements();
        CheckAppearanceAchievements();
        CheckAllAchievements();
    }

    private void CheckEquipmentAchievements()
    {
        // All six equipment slots are compared against one shared cap. A level at or above it,
        // such as a keyboard at 10 with a cap of 10, unlocks that slot's achievement independently
        // of the other slots.
        var maxLevel = gameConfig.Equipment.MaximumEquipmentLevel;

        if (playerData.MonitorLevel >= maxLevel)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.max_upgrade_equipment_monitor);
        }

        if (playerData.KeyboardLevel >= maxLevel)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.max_upgrade_equipment_keyboard);
        }

        if (playerData.MouseLevel >= maxLevel)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.max_upgrade_equipment_mouse);
        }

        if (playerData.MicrophoneLevel >= maxLevel)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.max_upgrade_equipment_microphone);
        }

        if (playerData.HeadsetLevel >= maxLevel)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.max_upgrade_equipment_headset);
        }

        if (playerData.CameraLevel >= maxLevel)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.max_upgrade_equipment_camera);
        }
    }

    private void CheckSponsorAchievements()
    {
        var relationships = playerData.SponsorRelationships;
        
        // With no relationships, none of the sponsor achievements can be met, so the whole group
        // is skipped, including the category and all-category checks.
        if (relationships == null || relationships.Length == 0)
        {
            return;
        }

        var maxLevel = gameConfig.Sponsor.MaximumSponsorLevel;

        // unlock_sponsor - Unlock your first sponsor relationship
        var hasAnyUnlocked = false;
        foreach (var relationship in relationships)
        {
            if (relationship.level > 0)
            {
                hasAnyUnlocked = true;
                break;
            }
        }
        
        if (hasAnyUnlocked)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.unlock_sponsor);
        }

        // max_sponsor - Reach the maximum level with a sponsor relationship
        var hasAnyMaxLevel = false;
        foreach (var relationship in relationships)
        {
            if (relationship.level >= maxLevel)
            {
                hasAnyMaxLevel = true;
                break;
            }
        }
        
        if (hasAnyMaxLevel)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.max_sponsor);
        }

        // Category-specific sponsor achievements
        CheckCategorySponsors("FPS", SteamAchievement.unlock_all_sponsors_fps, 
            SteamAchievement.max_all_sponsors_fps, maxLevel);
        CheckCategorySponsors("MOBA", SteamAchievement.unlock_all_sponsors_moba, 
            SteamAchievement.max_all_sponsors_moba, maxLevel);
        CheckCategorySponsors("Survival", SteamAchievement.unlock_all_sponsors_survival, 
            SteamAchievement.max_all_sponsors_survival, maxLevel);
        CheckCategorySponsors("Fighting", SteamAchievement.unlock_all_sponsors_fighting, 
            SteamAchievement.max_all_sponsors_fighting, maxLevel);
        CheckCategorySponsors("Simulation", SteamAchievement.unlock_all_sponsors_simulation, 
            SteamAchievement.max_all_sponsors_simulation, maxLevel);
        CheckCategorySponsors("IRL", SteamAchievement.unlock_all_sponsors_irl, 
            SteamAchievement.max_all_sponsors_irl, maxLevel);

        // Check for all sponsors across all categories
        CheckAllSponsors(maxLevel);
    }

    private void CheckCategorySponsors(string categoryName, SteamAchievement unlockAchievement, 
        SteamAchievement maxAchievement, int maxLevel)
    {
        // This is nullable because StreamCategory is a struct; without that, a category that was
        // not found could not be told apart from a default one.
        StreamCategory? category = null;

        foreach(var c in streamCategories.Categories)
        {
            if (c.Name == categoryName)
            {
                category = c;
                break;
            }
        }
        
        // A category name that is not found, or one with no sponsors, awards neither achievement
        // instead of counting an empty set as complete.
        if (!category.HasValue || category.Value.Sponsors == null || category.Value.Sponsors.Length == 0)
        {
            return;
        }

        // Both flags start true and are cleared as sponsors fall short. A sponsor with no
        // relationship or level 0 clears both and ends the loop; one that is only below maxLevel
        // clears just the max flag. Example with maxLevel 5 and levels 5 and 3: the unlock
        // achievement is awarded, the max one is not.
        var allSponsorsUnlocked = true;
        var allSponsorsMaxLevel = true;

        foreach (var sponsor in category.Value.Sponsors)
        {
            var relationship = GetSponsorRelationship(sponsor.Name);
            if (!relationship.HasValue || relationship.Value.level == 0)
            {
                allSponsorsUnlocked = false;
                allSponsorsMaxLevel = false;
                break;
            }
            if (relationship.Value.level < maxLevel)
            {
                allSponsorsMaxLevel = false;
            }
        }

        if (allSponsorsUnlocked)
        {
            SteamAchievementHelper.Unlock(unlockAchievement);
        }
        
        if (allSponsorsMaxLevel)
        {
            SteamAchievementHelper.Unlock(maxAchievement);
        }
    }

    /// <summary>
    /// Applies the same rule as CheckCategorySponsors to every sponsor in every category.
    /// Categories with a null sponsor array add nothing to the check.
    /// </summary>
    private void CheckAllSponsors(int maxLevel)
    {
        var allSponsorsUnlocked = true;
        var allSponsorsMaxLevel = true;

        foreach (var category in streamCategories.Categories)
        {
            if (category.Sponsors == null) continue;

            foreach (var sponsor in category.Sponsors)
            {
                var relationship = GetSponsorRelationship(sponsor.Name);
                if (!relationship.HasValue || relationship.Value.level == 0)
                {
                    allSponsorsUnlocked = false;
                    allSponsorsMaxLevel = false;
                    break;
                }
                if (relationship.Value.level < maxLevel)
                {
                    allSponsorsMaxLevel = false;
                }
            }

            // The inner break leaves only the current category; this outer check stops scanning
            // the rest once any sponsor is found locked.
            if (!allSponsorsUnlocked) break;
        }

        if (allSponsorsUnlocked)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.unlock_all_sponsors_all);
        }
        
        if (allSponsorsMaxLevel)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.max_all_sponsors_all);
        }
    }

    /// <summary>
    /// Linear search by name that returns the first match. It returns null when the player has no
    /// relationship array or none with that name, and callers treat null the same as level 0.
    /// </summary>
    private SponsorRelationship? GetSponsorRelationship(string sponsorName)
    {
        var relationships = playerData.SponsorRelationships;
        
        if (relationships == null) return null;

        foreach (var relationship in relationships)
        {
            if (relationship.name == sponsorName)
            {
                return relationship;
            }
        }

        return null;
    }

    private void CheckAppearanceAchievements()
    {
        if (appearanceManager == null)
        {
            Debug.LogWarning("[AchievementUnlocker] AppearanceManager is not assigned.");
            return;
        }

        // Unlocked appearances come from the save payload, so only what has been recorded there
        // counts.
        var unlockedAppearances = playerData.GetSaveFilePayload().unlockedAppearances;
        if (unlockedAppearances == null) return;

        // Several appearance types are grouped under one achievement; hair, for instance, needs
        // both front and back pieces.
        CheckAppearanceType(new[] { AppearanceType.HairFront, AppearanceType.HairBack }, 
            unlockedAppearances, SteamAchievement.unlock_all_hair);
        CheckAppearanceType(new[] { AppearanceType.Eyes }, 
            unlockedAppearances, SteamAchievement.unlock_all_eyes);
        CheckAppearanceType(new[] { AppearanceType.Pupils, AppearanceType.LeftPupil, AppearanceType.RightPupil }, 
            unlockedAppearances, SteamAchievement.unlock_all_pupils);
        CheckAppearanceType(new[] { AppearanceType.Outfit }, 
            unlockedAppearances, SteamAchievement.unlock_all_outfits);
        CheckAppearanceType(new[] { AppearanceType.Accessory }, 
            unlockedAppearances, SteamAchievement.unlock_all_accessories);
        CheckAppearanceType(new[] { AppearanceType.Eyebrows, AppearanceType.Mouth, AppearanceType.FaceFeature }, 
            unlockedAppearances, SteamAchievement.unlock_all_face_features);
    }

    /// <summary>
    /// Compares the number of items AppearanceManager lists for the grouped types with the number
    /// of unlocked entries of those types. Example: 4 front and 3 back hair items give a total of
    /// 7, so at least 7 matching unlocked entries are needed. Entries are counted, not distinct
    /// items.
    /// </summary>
    private void CheckAppearanceType(AppearanceType[] types, UnlockedAppearance[] unlockedAppearances, SteamAchievement achievement)
    {
        var totalCount = 0;
        foreach (var type in types)
        {
            if (appearanceManager.appearanceTypeDict.TryGetValue(type, out var items))
            {
                totalCount += items.Count;
            }
        }

        // When AppearanceManager lists no items for these types, the achievement is not awarded,
        // rather than being met by zero unlocked.
        if (totalCount == 0) return;

        var unlockedCount = 0;
        foreach (var type in types)
        {
            foreach (var unlocked in unlockedAppearances)
            {
                if (unlocked.appearanceType == type)
                {
                    unlockedCount++;
                }
            }
        }

        if (unlockedCount >= totalCount)
        {
            SteamAchievementHelper.Unlock(achievement);
        }
    }

    /// <summary>
    /// The boost argument is not read. Any applied boost triggers a check of whether all three
    /// boost types are active at the same time.
    /// </summary>
    private void CheckBoostAchievements(Boost boost)
    {
        var hasOverclock = boostManager.HasActiveBoost(BoostType.Overclock);
        var hasViewbot = boostManager.HasActiveBoost(BoostType.Viewbot);
        var hasAgent = boostManager.HasActiveBoost(BoostType.Agent);

        if (hasOverclock && hasViewbot && hasAgent)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.all_boosters_active);
            CheckAllAchievements();
        }
    }

    private void OnCharacterAngry()
    {
        SteamAchievementHelper.Unlock(SteamAchievement.anger_streamer);
        CheckAllAchievements();
    }

    /// <summary>
    /// The thresholds are cumulative and independent: 250,000 viewers unlocks the 100, 1k, 10k and
    /// 100k achievements in one call. The count is a long so the ten-billion threshold fits.
    /// </summary>
    private void CheckViewerAchievements(long viewerCount)
    {
        if (viewerCount >= 100)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.viewers_100);
        }
        if (viewerCount >= 1000)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.viewers_1k);
        }
        if (viewerCount >= 10000)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.viewers_10k);
        }
        if (viewerCount >= 100000)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.viewers_100k);
        }
        if (viewerCount >= 1000000)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.viewers_1m);
        }
        if (viewerCount >= 100000000)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.viewers_100m);
        }
        if (viewerCount >= 1000000000)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.viewers_1b);
        }
        if (viewerCount >= 10000000000)
        {
            SteamAchievementHelper.Unlock(SteamAchievement.viewers_10b);
        }
        CheckAllAchievements();
    }

    /// <summary>
    /// Walks every value of the SteamAchievement enum except the meta achievement and stops at the
    /// first one still locked. Any value added to the enum automatically becomes a prerequisite.
    /// </summary>
    private void CheckAllAchievements()
    {
        var achievements = Enum.GetValues(typeof(SteamAchievement));
        foreach (SteamAchievement achievement in achievements)
        {
            // Skipping itself is required; otherwise the meta achievement would depend on its own
            // unlock and could never be awarded.
            if (achievement == SteamAchievement.all_achievements) continue;
            
            if (!SteamAchievementHelper.IsUnlocked(achievement))
            {
                return;
            }
        }
        
        SteamAchievementHelper.Unlock(SteamAchievement.all_achievements);
    }
}
