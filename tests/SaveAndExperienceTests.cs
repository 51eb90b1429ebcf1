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
        var envelope = JsonUtility.FromJson<EncryptedSaveFile>(File.ReadAllText(Path.Combine(DataPath, "playerdata.sav")));
        Assert.Equal(1, envelope.version);
        Assert.False(string.IsNullOrEmpty(envelope.iv));
        Assert.False(string.IsNullOrEmpty(envelope.hmac));
        var saved = ReadSave();
        var defaults = Resources.Load<PlayerData>("DefaultPlayerData").GetSaveFilePayload();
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
        var experience = Find<ExperienceManager>();
        float before = GameManager.PlayerData.ExperiencePoints;
        Run(1f);
        Assert.True(GameManager.PlayerData.ExperiencePoints > before);

        GameManager.PlayerData.SetExperiencePoints(experience.GetExperienceForLevel(2) + 10f);
        Run(2 * Frame);
        Assert.Equal(2, GameManager.PlayerData.Level);
        Assert.Equal("Lv. 2", Field<TextMeshProUGUI>(Find<ExperienceLevelDisplay>(), "levelText").text);
        float low = experience.GetExperienceForLevel(2), high = experience.GetExperienceForLevel(3);
        Assert.Equal((GameManager.PlayerData.ExperiencePoints - low) / (high - low), Find<Image>().fillAmount, 3);

        float reached = GameManager.PlayerData.ExperiencePoints;
        Quit();
        Start();
        Assert.Equal(2, GameManager.PlayerData.Level);
        Assert.True(GameManager.PlayerData.ExperiencePoints >= reached);
    }

    [Fact]
    public void DemoStopsAtTheLevelCapAndShowsIt()
    {
        Start();
        var experience = Find<ExperienceManager>();
        int cap = GameManager.GameConfigExperience.DemoMaxLevel;
        var capText = Field<GameObject>(Find<ExperienceLevelDisplay>(), "levelCapText");
        Assert.False(capText.activeSelf);

        GameManager.PlayerData.SetLevel(cap - 1);
        GameManager.PlayerData.SetExperiencePoints(experience.GetExperienceForLevel(cap + 2));
        Run(1f);
        Assert.Equal(cap, GameManager.PlayerData.Level);
        Assert.True(capText.activeSelf);
        float held = GameManager.PlayerData.ExperiencePoints;
        Run(1f);
        Assert.Equal(held, GameManager.PlayerData.ExperiencePoints);
    }

    [Fact]
    public void FullGamePassesTheDemoCapWithTheNoticeHidden()
    {
        Start(FullGameConfig());
        var experience = Find<ExperienceManager>();
        int cap = GameManager.GameConfigExperience.DemoMaxLevel;
        GameManager.PlayerData.SetLevel(cap);
        GameManager.PlayerData.SetExperiencePoints(experience.GetExperienceForLevel(cap + 1));
        Run(0.5f);
        Assert.Equal(cap + 1, GameManager.PlayerData.Level);
        Assert.False(Field<GameObject>(Find<ExperienceLevelDisplay>(), "levelCapText").activeSelf);
    }

    [Theory]
    [InlineData("cipher")]
    [InlineData("hmac")]
    public void AlteredSaveFailsTheCheckAndDefaultsAreWrittenBack(string part)
    {
        Start();
        GameManager.PlayerData.SetLevel(5);
        Quit();
        var envelope = JsonUtility.FromJson<EncryptedSaveFile>(File.ReadAllText(SaveManager.SavePath));
        string Altered(string base64) => (base64[0] == 'A' ? "B" : "A") + base64.Substring(1);
        if (part == "cipher") envelope.cipher = Altered(envelope.cipher);
        else envelope.hmac = Altered(envelope.hmac);
        File.WriteAllText(SaveManager.SavePath, JsonUtility.ToJson(envelope));

        Start();
        Assert.Equal(1, GameManager.PlayerData.Level);
        Assert.Equal(1, ReadSave().level);
    }

    [Fact]
    public void ExitGameSavesTheLatestStateAndEndsTheProgram()
    {
        Start();
        Run(2f);
        float experience = GameManager.PlayerData.ExperiencePoints;
        Assert.Equal(0f, ReadSave().experiencePoints);
        Quit();
        Assert.True(ReadSave().experiencePoints >= experience);
    }
}
