/*
 * Exercises the encrypted save file and the experience system across restarts. Tests call Start,
 * change PlayerData, then Quit and Start again to prove the values reached disk. They read the
 * file either as the raw envelope or as the decrypted payload that ReadSave returns.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SaveAndExperienceTests : GameTest
{
    [Fact]
    public void FirstStartWritesEncryptedDefaultsAndSecondStartLoadsThem()
    {
        Start();
        // The file on disk is a JSON envelope that carries a version, an IV and an HMAC beside the
        // cipher text.
        var envelope = JsonUtility.FromJson<EncryptedSaveFile>(File.ReadAllText(Path.Combine(DataPath, "playerdata.sav")));
        Assert.Equal(1, envelope.version);
        Assert.False(string.IsNullOrEmpty(envelope.iv));
        Assert.False(string.IsNullOrEmpty(envelope.hmac));
        var saved = ReadSave();
        var defaults = Resources.Load<PlayerData>("DefaultPlayerData").GetSaveFilePayload();
        // Comparing the serialized JSON checks every payload field against the shipped defaults at
        // once.
        Assert.Equal(JsonUtility.ToJson(defaults), JsonUtility.ToJson(saved));

        GameManager.PlayerData.SetLevel(4);
        Quit();

        Start();
        Assert.Equal(4, GameManager.PlayerData.Level);
    }

    [Fact]
    public void ExperienceGrowsLevelsUpAndContinuesAfterRestart()
    {
        Start();
        float before = GameManager.PlayerData.ExperiencePoints;
        Run(1f);
        Assert.True(GameManager.PlayerData.ExperiencePoints > before);

        // The shipped curve (base 100, growth 1.5): level 2 at 100, level 3 at 100 + 150 = 250; 249 is just short.
        GameManager.PlayerData.SetExperiencePoints(249f);
        Run(2 * Frame);
        Assert.Equal(2, GameManager.PlayerData.Level);
        Assert.Equal("Lv. 2", Field<TextMeshProUGUI>(Find<ExperienceLevelDisplay>(), "levelText").text);
        // The bar shows progress within level 2: experience above 100 over the 150 needed for
        // level 3, to three decimals.
        Assert.Equal((GameManager.PlayerData.ExperiencePoints - 100f) / 150f, Find<Image>().fillAmount, 3);

        float reached = GameManager.PlayerData.ExperiencePoints;
        Quit();
        Start();
        Assert.Equal(2, GameManager.PlayerData.Level);
        // The check is greater or equal, which allows for experience gained once the game runs
        // again.
        Assert.True(GameManager.PlayerData.ExperiencePoints >= reached);
    }

    [Fact]
    public void DemoStopsAtTheLevelCapAndShowsIt()
    {
        Start();
        int cap = GameManager.GameConfigExperience.DemoMaxLevel;
        var capText = Field<GameObject>(Find<ExperienceLevelDisplay>(), "levelCapText");
        Assert.False(capText.activeSelf);

        GameManager.PlayerData.SetLevel(cap - 1);
        // Past level 11's 100 * (1.5^10 - 1) / 0.5 = 11333.01 in the shipped curve.
        GameManager.PlayerData.SetExperiencePoints(11334f);
        Run(1f);
        Assert.Equal(cap, GameManager.PlayerData.Level);
        Assert.True(capText.activeSelf);
        float held = GameManager.PlayerData.ExperiencePoints;
        Run(1f);
        // Once the cap is reached, another second adds no experience.
        Assert.Equal(held, GameManager.PlayerData.ExperiencePoints);
    }

    [Fact]
    public void FullGamePassesTheDemoCapWithTheNoticeHidden()
    {
        // A demo save held at the cap, level 10, past level 11's 100 * (1.5^10 - 1) / 0.5 = 11333.01.
        Start();
        GameManager.PlayerData.SetLevel(10);
        GameManager.PlayerData.SetExperiencePoints(11334f);
        Quit();

        // The full-game config has no demo cap, so the same stored experience takes the save to
        // level 11 within half a second.
        Start(FullGameConfig());
        Run(0.5f);
        Assert.Equal(11, GameManager.PlayerData.Level);
        Assert.False(Field<GameObject>(Find<ExperienceLevelDisplay>(), "levelCapText").activeSelf);
    }

    [Fact]
    public void AlteredSaveFailsTheCheckAndDefaultsAreWrittenBack()
    {
        Start();
        GameManager.PlayerData.SetLevel(5);
        Quit();
        var envelope = JsonUtility.FromJson<EncryptedSaveFile>(File.ReadAllText(SaveManager.SavePath));
        // Swapping the first cipher character between A and B always alters the cipher, so the
        // HMAC no longer matches.
        envelope.cipher = (envelope.cipher[0] == 'A' ? "B" : "A") + envelope.cipher.Substring(1);
        File.WriteAllText(SaveManager.SavePath, JsonUtility.ToJson(envelope));

        Start();
        Assert.Equal(1, GameManager.PlayerData.Level);
        // The rejected save is replaced on disk by defaults, not just ignored in memory.
        Assert.Equal(1, ReadSave().level);
    }
}
