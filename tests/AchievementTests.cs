/*
 * Drives game progress through PlayerData calls, shop clicks and mood changes, then reads
 * SteamAchievementHelper.IsUnlocked to see which achievements follow. Every test begins with
 * Start. The first test also quits and starts again, to check that sponsor progress outlives a
 * restart and fills the sponsor slots. Relate writes sponsor levels straight into the save
 * payload, so these tests call SetCameraLevel(2) after it before they read any achievement.
 */
using System;
using System.Linq;
using Xunit;

public class AchievementTests : GameTest
{
    private static bool Unlocked(SteamAchievement achievement) => SteamAchievementHelper.IsUnlocked(achievement);

    /// <summary>
    /// Keeps every relationship whose name is not one of the category's sponsors, then adds one at
    /// the given level for each of the category's sponsors except the one at index except. The
    /// default of -1 matches no index, so then every sponsor is added. With except: 2 the third
    /// sponsor gets no relationship, which is why unlock_all_sponsors_fps stays locked after the
    /// first call.
    /// </summary>
    private static void Relate(string category, int level, int except = -1)
    {
        var sponsors = GameManager.StreamCategories.Categories.Single(c => c.Name == category).Sponsors;
        var others = GameManager.PlayerData.SponsorRelationships.Where(r => sponsors.All(s => s.Name != r.name));
        GameManager.PlayerData.GetSaveFilePayload().sponsorRelationships = others
            .Concat(sponsors.Where((s, i) => i != except).Select(s => new SponsorRelationship { name = s.Name, level = level })).ToArray();
    }

    [Fact]
    public void ProgressUnlocksEquipmentSponsorAndAppearanceAchievements()
    {
        Start();
        var data = GameManager.PlayerData;
        data.SetMonitorLevel(GameManager.GameConfigEquipment.MaximumEquipmentLevel);
        Assert.True(Unlocked(SteamAchievement.max_upgrade_equipment_monitor));
        Assert.False(Unlocked(SteamAchievement.max_upgrade_equipment_camera));

        Assert.False(Unlocked(SteamAchievement.unlock_sponsor));
        data.UpgradeSponsorRelationship("Recoil Gear");
        Assert.True(Unlocked(SteamAchievement.unlock_sponsor));
        Assert.False(Unlocked(SteamAchievement.max_sponsor));

        Relate("FPS", 1, except: 2);
        data.SetCameraLevel(2);
        Assert.False(Unlocked(SteamAchievement.unlock_all_sponsors_fps));
        Relate("FPS", GameManager.GameConfigSponsor.MaximumSponsorLevel);
        data.SetCameraLevel(2);
        Assert.True(Unlocked(SteamAchievement.max_sponsor));
        Assert.True(Unlocked(SteamAchievement.unlock_all_sponsors_fps));
        Assert.True(Unlocked(SteamAchievement.max_all_sponsors_fps));
        Assert.False(Unlocked(SteamAchievement.unlock_all_sponsors_moba));
        Assert.False(Unlocked(SteamAchievement.unlock_all_sponsors_all));
        Quit();
        Start();
        data = GameManager.PlayerData;
        // After the restart the progress text reads 10/10, and the ten sponsor slots show the
        // first category's sponsors in order, each read from the slot's private nameText field.
        Assert.Equal("10/10", Find<TMPro.TextMeshProUGUI>("ProgressText").text);
        Assert.Equal(GameManager.StreamCategories.Categories[0].Sponsors.Select(s => s.Name),
            Enumerable.Range(0, 10).Select(i => Field<TMPro.TextMeshProUGUI>(Find<SponsorUpgradeComponent>("SponsorSlot" + i), "nameText").text));
        foreach (var category in GameManager.StreamCategories.Categories) Relate(category.Name, 1);
        data.SetCameraLevel(2);
        Assert.True(Unlocked(SteamAchievement.unlock_all_sponsors_all));
        Assert.False(Unlocked(SteamAchievement.max_all_sponsors_all));

        // unlock_all_hair needs both pieces, so the front piece alone leaves it locked.
        data.AddUnlockedAppearance(AppearanceType.HairFront, "Long Fringe");
        Assert.False(Unlocked(SteamAchievement.unlock_all_hair));
        data.AddUnlockedAppearance(AppearanceType.HairBack, "Long Back");
        Assert.True(Unlocked(SteamAchievement.unlock_all_hair));
        Assert.False(Unlocked(SteamAchievement.unlock_all_outfits));
    }

    [Fact]
    public void AllThreeBoostsTogetherUnlockTheirAchievement()
    {
        Start();
        // 1000 bits pays for all three boosts; the achievement stays locked with two boosts active
        // and unlocks with the third.
        GameManager.PlayerData.SetBits(1000f);
        foreach (var slot in new[] { "OverclockBoostSlot", "ViewbotBoostSlot" })
        {
            Click(Find<BoostShopButtonComponent>(from: Find<UnityEngine.Transform>(slot)).PurchaseButton);
        }
        Assert.False(Unlocked(SteamAchievement.all_boosters_active));
        Click(Find<BoostShopButtonComponent>(from: Find<UnityEngine.Transform>("AgentBoostSlot")).PurchaseButton);
        Assert.True(Unlocked(SteamAchievement.all_boosters_active));
    }

    [Fact]
    public void ViewerThresholdsUnlockAsLevelsAndTheViewbotRaiseTheCount()
    {
        Start();
        var viewers = Find<ViewerManager>();
        // Viewers follow 10 × 1.8^(level − 1), so level 4 gives 10 × 5.832 = 58.32, rounded to 58,
        // which is short of 100.
        Assert.Equal(10, viewers.Viewers);
        GameManager.PlayerData.SetLevel(4);
        Assert.Equal((long)Math.Round(10 * Math.Pow(1.8, 3)), viewers.Viewers);
        Assert.False(Unlocked(SteamAchievement.viewers_100));

        GameManager.PlayerData.SetBits(1000f);
        Click(Find<BoostShopButtonComponent>(from: Find<UnityEngine.Transform>("ViewbotBoostSlot")).PurchaseButton);
        // The viewbot doubles the count to 116, which passes 100.
        Assert.Equal(2 * 58, viewers.Viewers);
        Assert.True(Unlocked(SteamAchievement.viewers_100));

        // Once the boost's duration has passed, the count falls back to 58. Level 10 then gives 10
        // × 1.8^9 ≈ 1983.6, rounded to 1984, which is past 1000 but not 10000.
        Run(GameManager.GameConfigBoost.ViewbotBoostDuration + 1f);
        Assert.Equal(58, viewers.Viewers);
        GameManager.PlayerData.SetLevel(10);
        Assert.Equal((long)Math.Round(10 * Math.Pow(1.8, 9)), viewers.Viewers);
        Assert.True(Unlocked(SteamAchievement.viewers_1k));
        Assert.False(Unlocked(SteamAchievement.viewers_10k));
    }

    [Fact]
    public void EveryOtherAchievementUnlocksTheLast()
    {
        Start();
        // Every achievement but all_achievements and anger_streamer is unlocked directly. The
        // SetCameraLevel call that follows does not complete the set, but setting the angry mood
        // afterwards does.
        foreach (SteamAchievement achievement in Enum.GetValues(typeof(SteamAchievement)))
        {
            if (achievement != SteamAchievement.all_achievements && achievement != SteamAchievement.anger_streamer) SteamAchievementHelper.Unlock(achievement);
        }
        GameManager.PlayerData.SetCameraLevel(2);
        Assert.False(Unlocked(SteamAchievement.all_achievements));
        Find<CharacterAnimationManager>().SetMood(Mood.Angry);
        Assert.True(Unlocked(SteamAchievement.all_achievements));
    }
}
