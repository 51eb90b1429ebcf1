/*
 * Plays the sponsor click-target minigame through its scheduler, letter, panel and targets. Tests
 * either wait for the scheduler or call PlaySponsorGame, then let the letter open and the panel
 * slide in. They win by clicking every target with WinByClicking, or lose by waiting. They then
 * check the reward in bits, clicks and sponsor level, the reward texts and when the next game
 * comes. Panel, PointsFill and Letter look their objects up again on every access.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SponsorGameTests : GameTest
{
    private static GameObject Panel => Find<Transform>("SponsorGamePanel").gameObject;
    private static Image PointsFill => Find<Image>("PointsFill");
    private static Animator Letter => Find<Animator>("SponsorLetter");

    /// <summary>Clicks every target in the container each frame until the points goal is reached.</summary>
    internal static int WinByClicking()
    {
        int clicks = 0;
        // The 300-frame bound ends the loop even if the goal is never reached, and the assert
        // after it then fails.
        for (int frame = 0; frame < 300 && PointsFill.fillAmount < 1f; frame++)
        {
            var container = Find<Transform>("TargetContainer");
            for (int i = 0; i < container.childCount; i++)
            {
                var target = container.GetChild(i).GetComponent<ClickTarget>();
                var position = ((RectTransform)target.transform).anchoredPosition;
                var size = ((RectTransform)container).rect;
                // Each target must sit at least 50 units inside every edge of the container.
                Assert.InRange(position.x, size.xMin + 50f, size.xMax - 50f);
                Assert.InRange(position.y, size.yMin + 50f, size.yMax - 50f);
                target.OnPointerClick(new PointerEventData(null));
                clicks++;
            }
            Run(Frame);
        }
        Assert.Equal(1f, PointsFill.fillAmount);
        return clicks;
    }

    [Fact]
    public void LeftAloneAGameStartsInTheWindowAndAWinPaysTheSponsorsReward()
    {
        Start();
        var config = GameManager.GameConfigSponsorGame;
        float waited = Frame;
        // waited starts at one frame and grows until the letter animation plays or the longest gap
        // has passed.
        while (Letter.playingState == null && waited < config.MaximumSecondsBetweenGames + 1f)
        {
            Run(Frame);
            waited += Frame;
        }
        // The first game must start inside the configured gap, with two frames of slack for the
        // polling.
        Assert.InRange(waited, config.MinimumSecondsBetweenGames, config.MaximumSecondsBetweenGames + 2 * Frame);
        Assert.Equal("LetterOpen", Letter.playingState);
        Assert.True(Find<AudioSource>("Notification").isPlaying);

        Run(1.5f);
        Assert.True(Panel.activeSelf);
        // Once the letter has opened, the panel is up at its shown position.
        Assert.Equal(new Vector2(0f, -300f), ((RectTransform)Panel.transform).anchoredPosition);
        Assert.True(WinByClicking() > 0);

        var game = Find<ClickTargetGame>();
        float bits = GameManager.PlayerData.Bits;
        Run(1.5f);
        // The reward is not paid in the first 1.5 s after the win, only by a second later.
        Assert.Equal(bits, GameManager.PlayerData.Bits);
        Run(1f);
        var relationship = GameManager.PlayerData.SponsorRelationships.Single();
        Assert.Equal(1, relationship.level);
        // Passive rates at equipment level 1 with the new level-1 sponsor, as the config gives them.
        var bitsConfig = GameManager.GameConfigBits;
        var experience = GameManager.GameConfigExperience;
        float bitsPerSecond = bitsConfig.BasePassiveBits + bitsConfig.BaseBits * (1 + bitsConfig.BitsGrowthRate * (GameManager.PlayerData.Level - 1))
            + bitsConfig.SponsorBaseBits;
        float clicksPerSecond = (experience.ExperienceGainRate + 6 * experience.ExperiencePerEquipment + experience.ExperiencePerSponsor
            + GameManager.GameConfigPassiveEquipmentBonuses.HeadsetExperienceBonus) * 0.1f;
        // Each reward is the per-second rate times 60 times the configured minutes, scaled by the
        // win's multiplier and rounded; a won game's multiplier lies between 1 and 2.
        int expectedBits = Mathf.RoundToInt(bitsPerSecond * 60 * config.MinutesOfPassiveBits * game.GetRewardMultiplier());
        int expectedClicks = Mathf.RoundToInt(clicksPerSecond * 60 * config.MinutesOfPassiveClicks * game.GetRewardMultiplier());
        Assert.InRange(game.GetRewardMultiplier(), 1f, 2f);
        Assert.Equal(bits + expectedBits, GameManager.PlayerData.Bits);
        Assert.Equal(expectedClicks, GameManager.PlayerData.Clicks);

        // The icon and name shown belong to the new sponsor, taken from the first stream category.
        var sponsor = GameManager.StreamCategories.Categories[0].Sponsors.Single(s => s.Name == relationship.name);
        Assert.Equal(sponsor.Icon.name, Find<Image>("SponsorIcon").sprite.name);
        Assert.Equal("Level 1", Find<TextMeshProUGUI>("RewardLevel").text);
        Assert.Equal("+" + NumberFormatter.FormatBigNumber(expectedBits), Find<TextMeshProUGUI>("RewardBits").text);
        Assert.Equal("+" + NumberFormatter.FormatBigNumber(expectedClicks), Find<TextMeshProUGUI>("RewardClicks").text);
        Assert.Equal(relationship.name, Field<TextMeshProUGUI>(Find<SponsorUpgradeComponent>("SponsorSlot0"), "nameText").text);

        var character = Find<CharacterAnimationManager>();
        Assert.NotEqual(Mood.Happy, character.CurrentMood);
        Run(2.5f);
        // The mood is not yet Happy when the reward shows, and turns Happy within 2.5 s.
        Assert.Equal(Mood.Happy, character.CurrentMood);
    }

    [Fact]
    public void ALostGamePaysNothingAndTheNextOneWaitsFromItsEnd()
    {
        Start();
        var config = GameManager.GameConfigSponsorGame;
        // The scheduler's clock runs before this game, so only a schedule at its end holds the next one back.
        Run(config.MinimumSecondsBetweenGames - 5f);
        Find<SponsorGame>().PlaySponsorGame();
        // One second, the whole Easy duration and 1.5 s pass with no clicks, so the game runs out
        // and is lost.
        Run(1f + GameManager.GameConfigMinigameDifficulties.Easy.GameDuration + 1.5f);
        Assert.True(PointsFill.fillAmount < 1f);
        // A lost game's multiplier is 0; after the results nothing is paid and no relationship is
        // formed.
        Assert.Equal(0f, Find<ClickTargetGame>().GetRewardMultiplier());
        Run(3f);
        Assert.False(Panel.activeSelf);
        Assert.Equal(0f, GameManager.PlayerData.Bits);
        Assert.Empty(GameManager.PlayerData.SponsorRelationships);

        // Its clock started 1.05 s after the call (the letter, then the panel's slide), so it ended 4.45 s ago.
        float sinceEnd = 5.5f - 1.05f;
        while (!Panel.activeSelf && sinceEnd < config.MaximumSecondsBetweenGames + 2f)
        {
            Run(Frame);
            sinceEnd += Frame;
        }
        // The next panel must appear between the minimum and maximum gap counted from the lost
        // game's end, with a second of slack.
        Assert.InRange(sinceEnd, config.MinimumSecondsBetweenGames, config.MaximumSecondsBetweenGames + 1f);
    }

    [Fact]
    public void AGameRestartedAsTheLastOneEndsKeepsItsPanelUp()
    {
        Start();
        var game = Find<ClickTargetGame>();
        Find<SponsorGame>().PlaySponsorGame();
        Run(1.5f);
        WinByClicking();
        // Restarting from inside onGameEnd starts a new game just as the won one closes, and the
        // panel must stay up at its shown position.
        game.onGameEnd += won => game.StartGame();
        Run(2f);
        Assert.True(Panel.activeSelf);
        Assert.Equal(new Vector2(0f, -300f), ((RectTransform)Panel.transform).anchoredPosition);
    }

    [Fact]
    public void DisabledGamesDoNotStartAndSilencedNotificationsDoNotPlay()
    {
        Start();
        var sponsorGame = Find<SponsorGame>();
        sponsorGame.SetGameEnabled(false);
        Run(GameManager.GameConfigSponsorGame.MaximumSecondsBetweenGames + 1f);
        // With games disabled, the scheduler never opens the letter, even past the longest gap.
        Assert.Null(Letter.playingState);

        sponsorGame.SetNotificationsEnabled(false);
        sponsorGame.PlaySponsorGame();
        // An explicit PlaySponsorGame still opens the letter, and silenced notifications keep its
        // sound from playing.
        Assert.Equal("LetterOpen", Letter.playingState);
        Assert.False(Find<AudioSource>("Notification").isPlaying);
    }

    [Theory]
    [InlineData(3, ClickTargetGame.Difficulty.Easy)]
    [InlineData(5, ClickTargetGame.Difficulty.Medium)]
    [InlineData(7, ClickTargetGame.Difficulty.Hard)]
    [InlineData(9, ClickTargetGame.Difficulty.Extreme)]
    public void TheSponsorsLevelSetsTheGamesBand(int level, ClickTargetGame.Difficulty difficulty)
    {
        Start();
        // Every sponsor in the first category gets the same level, so whichever sponsor is chosen
        // sets the band.
        GameManager.PlayerData.GetSaveFilePayload().sponsorRelationships = GameManager.StreamCategories.Categories[0].Sponsors
            .Select(s => new SponsorRelationship { name = s.Name, level = level }).ToArray();
        Find<SponsorGame>().PlaySponsorGame();
        var bands = GameManager.GameConfigMinigameDifficulties;
        // The band array follows the enum's order, so the enum value serves as its index.
        var band = new[] { bands.Easy, bands.Medium, bands.Hard, bands.Extreme }[(int)difficulty];
        var game = Find<ClickTargetGame>();
        Assert.Equal(difficulty, Field<ClickTargetGame.Difficulty>(game, "currentDifficulty"));
        Assert.Equal(band.PointsGoal, Field<float>(game, "pointsGoal"));
        Assert.Equal(band.GameDuration, Field<float>(game, "gameDuration"));
    }

    [Fact]
    public void LegacyRewardsScaleWithTheSponsorLevel()
    {
        // The config starts with usePassiveBasedRewards turned from true to false, so rewards come
        // from the base reward values.
        Start(Config("\"usePassiveBasedRewards\": true", "\"usePassiveBasedRewards\": false"));
        GameManager.PlayerData.GetSaveFilePayload().sponsorRelationships = GameManager.StreamCategories.Categories[0].Sponsors
            .Select(s => new SponsorRelationship { name = s.Name, level = 3 }).ToArray();
        Find<SponsorGame>().PlaySponsorGame();
        Run(1.5f);
        WinByClicking();
        Run(2.5f);
        var config = GameManager.GameConfigSponsorGame;
        float multiplier = Find<ClickTargetGame>().GetRewardMultiplier();
        // At level 3 the scaling is 1 plus twice SponsorLevelRewardBonus, and the result is
        // multiplied by the win's multiplier and rounded.
        float scaling = 1f + config.SponsorLevelRewardBonus * 2;
        Assert.Equal(Mathf.RoundToInt(config.BaseRewardBits * scaling * multiplier), GameManager.PlayerData.Bits);
        Assert.Equal(Mathf.RoundToInt(config.BaseRewardClicks * scaling * multiplier), GameManager.PlayerData.Clicks);
        Assert.Equal("Level 3", Find<TextMeshProUGUI>("RewardLevel").text);
    }
}
