/*
 * Checks the settings menu, the splash, the colour scheme, the autoplay and advertisement modes
 * and the exit button in the running game. Settings tests flip each control and confirm at once
 * that engine state, the audio mixer, the window and the affected components changed. They then
 * restart to see the values restored. Timed tests advance the game in steps and check what shows
 * at each step, so each Run adds to the time of those before it.
 */
using System.IO;
using System.Linq;
using SwordSlashStudio.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Win32Desktop;
using Xunit;

public class SettingsAndExtrasTests : GameTest
{
    private static BetterToggle Toggle(string name) => Find<BetterToggle>(name + "Toggle");

    /// <summary>
    /// The exposed Volume parameter is in decibels; GetFloat returns false if the mixer has no such
    /// parameter, which fails the test.
    /// </summary>
    private static float MixerVolume()
    {
        var mixer = Field<AudioMixer>(Find<SettingsManager>(), "masterMixer");
        Assert.True(mixer.GetFloat("Volume", out float dB));
        return dB;
    }

    private static bool WindowOnTop()
    {
        Desktop.GetWindowState(Desktop.ActiveWindow(), out var state);
        return state.Topmost;
    }

    [Fact]
    public void SettingsShowTheirDefaultsApplyChangesAtOnceAndKeepThem()
    {
        Start();
        Find<UIMenu>("SettingsMenu").OpenMenu();
        foreach (var name in new[] { "VSync", "AlwaysOnTop", "Minigame", "Notifications", "MenuBarAutoHide", "VideoDimming" })
        {
            Assert.True(Toggle(name).isOn, name);
        }
        Assert.Equal("60", Find<ValueSwitch>("FpsSwitch").Value);
        Assert.Equal("FullScreen", Find<ValueSwitch>("DimnessModeSwitch").Value);
        Assert.Equal(100f, Find<Slider>("VolumeSlider").value);
        // The defaults are vSync on, a 60 frame cap and 0 dB, the level a full slider maps to.
        Assert.Equal((1, 60, 0f), (QualitySettings.vSyncCount, Application.targetFrameRate, MixerVolume()));
        Assert.True(WindowOnTop());
        Assert.Equal(ScreenColourAnalyzer.SamplingMode.FullScreenGrid, Find<ScreenColourAnalyzer>().CurrentSamplingMode);

        // A bare pointer event is enough to drive each toggle's click handler directly.
        var pointer = new PointerEventData(null);
        foreach (var name in new[] { "VSync", "AlwaysOnTop", "Minigame", "Notifications", "MenuBarAutoHide", "VideoDimming" })
        {
            Toggle(name).OnPointerClick(pointer);
        }
        // Next moves each switch one value on: 60 to 120 and FullScreen to Surroundings, as the
        // restart checks confirm.
        Find<ValueSwitch>("FpsSwitch").Next();
        Find<ValueSwitch>("DimnessModeSwitch").Next();
        Find<Slider>("VolumeSlider").value = 50f;
        Assert.Equal((0, 120), (QualitySettings.vSyncCount, Application.targetFrameRate));
        // A slider value of 50 maps to a linear 0.5, so the mixer gets 20 × log10(0.5), about
        // -6.02 dB.
        Assert.Equal(20f * Mathf.Log10(0.5f), MixerVolume(), 4);
        Assert.False(WindowOnTop());
        Assert.False(Find<DeskMenuBarAutoHide>().IsAutoHideEnabled());
        Assert.Equal(ScreenColourAnalyzer.SamplingMode.RingAroundCharacter, Find<ScreenColourAnalyzer>().CurrentSamplingMode);
        Assert.False(Field<bool>(Find<SponsorGame>(), "isMinigameEnabled"));
        Assert.False(Field<bool>(Find<SponsorGame>(), "doNotification"));
        Assert.False(Field<bool>(Find<CharacterBrightnessDimmer>(), "dimmingEnabled"));

        Quit();
        Start();
        Assert.False(Toggle("VSync").isOn);
        Assert.False(Toggle("Minigame").isOn);
        Assert.Equal("120", Find<ValueSwitch>("FpsSwitch").Value);
        Assert.Equal("Surroundings", Find<ValueSwitch>("DimnessModeSwitch").Value);
        Assert.Equal(50f, Find<Slider>("VolumeSlider").value);
        Assert.Equal((0, 120), (QualitySettings.vSyncCount, Application.targetFrameRate));
        Assert.False(WindowOnTop());
        Assert.False(Find<DeskMenuBarAutoHide>().IsAutoHideEnabled());
        Assert.Equal(ScreenColourAnalyzer.SamplingMode.RingAroundCharacter, Find<ScreenColourAnalyzer>().CurrentSamplingMode);
        Assert.False(Field<bool>(Find<SponsorGame>(), "isMinigameEnabled"));

        Find<Slider>("VolumeSlider").value = 0f;
        // Zero has no finite logarithm, so the bottom of the slider gives -80 dB instead.
        Assert.Equal(-80f, MixerVolume());
    }

    [Fact]
    public void TheSplashFadesTheLogoAndBylineThenGetsOutOfTheWay()
    {
        Start();
        var splash = Find<CanvasGroup>("SplashCanvas");
        var logo = Find<Image>("Logo");
        var byline = Find<TextMeshProUGUI>("Byline");
        // At 0.6 s the logo is fully opaque but not yet at full scale, and the splash blocks
        // input.
        Run(0.6f);
        Assert.True(splash.blocksRaycasts);
        Assert.InRange(logo.color.a, 0.99f, 1f);
        Assert.InRange(logo.transform.localScale.x, 0.81f, 0.99f);
        // By 2.4 s the logo is gone and the byline is partway through its fade.
        Run(1.8f);
        Assert.False(logo.gameObject.activeSelf);
        Assert.InRange(byline.alpha, 0.01f, 0.99f);
        Run(1.2f);
        Assert.Equal(1f, byline.alpha);
        Assert.True(splash.blocksRaycasts);
        // At 4.4 s the splash lets input through and is fading; by 5.0 s it is deactivated.
        Run(0.8f);
        Assert.False(splash.blocksRaycasts);
        Assert.True(splash.alpha < 1f);
        Run(0.6f);
        Assert.False(splash.gameObject.activeSelf);
    }

    [Fact]
    public void TheFilesSchemeColoursTheTaggedObjectsAtStart()
    {
        Start();
        // Each tagged object takes its colour from the scheme at start: the background, the title,
        // the accent and the exit button's normal colour.
        Assert.Equal(new Color(0.09f, 0.08f, 0.14f, 0.95f), Find<Image>("SettingsBackground").color);
        Assert.Equal(new Color(0.96f, 0.95f, 1f), Find<Text>("SettingsTitle").color);
        Assert.Equal(new Color(1f, 0.78f, 0.2f), Find<Image>("SettingsAccent").color);
        Assert.Equal(new Color(0.55f, 0.36f, 0.96f), Find<BetterButton>("ExitButton").colors.normalColor);
    }

    [Fact]
    public void TheAutoPlayerRunsFastBuysTheCheapestUpgradesAndWinsGames()
    {
        Start(autoplay: true);
        Assert.Equal(10f, Time.timeScale);
        GameManager.PlayerData.SetMonitorLevel(2);
        GameManager.PlayerData.SetBits(60f);
        Run(0.6f);
        // With the monitor already at 2 and 60 bits, both end at level 2, so the purchase went to
        // the keyboard.
        Assert.Equal((2, 2), (GameManager.PlayerData.MonitorLevel, GameManager.PlayerData.KeyboardLevel));

        GameManager.PlayerData.GetSaveFilePayload().sponsorRelationships = new[] { new SponsorRelationship { name = "Recoil Gear", level = 1 } };
        GameManager.PlayerData.SetClicks(1000);
        Run(0.6f);
        // From 1000 clicks, the autoplayer raises the existing sponsor relationship's progress to
        // a quarter.
        Assert.Equal(0.25f, GameManager.PlayerData.SponsorRelationships[0].progress);

        float bits = GameManager.PlayerData.Bits;
        Find<SponsorGame>().PlaySponsorGame();
        Run(1f);
        Assert.True(GameManager.PlayerData.Bits > bits);
    }

    [Fact]
    public void TheAdvertisementShowsItsSchemesInTurnWithoutSaving()
    {
        Start(advertise: true);
        // The private scheme array is edited before the second scheme shows: it gets no eyes and a
        // red cap in the second accessory slot.
        var schemes = Field<AdvertisementColourScroller.AppearanceScheme[]>(Find<AdvertisementColourScroller>(), "appearanceSchemes");
        schemes[1].eyes = default;
        schemes[1].accessory2 = new AdvertisementColourScroller.SlotAppearance
        {
            item = Resources.Load<AppearanceItemData>("Appearance/Accessory/Cap"),
            colors = new[] { new AdvertisementColourScroller.LabeledColor { color = Color.red } }
        };
        bool PupilsShown() => CharacterSprites().Where(s => s.sprite.name.EndsWith("_pupil")).All(s => s.enabled);
        Assert.Contains(SpriteNames(), name => name == "jersey_body");
        // The first scheme shows a jersey while the save still records a hoodie, so showing a
        // scheme writes nothing.
        Assert.Equal("Hoodie", System.Array.Find(ReadSave().activeAppearance, a => a.appearanceType == AppearanceType.Outfit).appearanceName);
        Color.RGBToHSV(new Color(0.96f, 0.8f, 0.66f), out float h, out float s, out float v);
        // The body layer must equal the sample skin colour after an RGB to HSV to RGB round trip.
        Assert.Equal(Color.HSVToRGB(h, s, v), Find<SpriteRenderer>("BodyLayer1").color);

        Run(2.5f);
        Assert.Contains(SpriteNames(), name => name == "jersey_body");
        Run(1f);
        Assert.Contains(SpriteNames(), name => name == "hoodie_body");
        Assert.Contains("headset_band", SpriteNames());
        Assert.Contains("cap_cap", SpriteNames());
        // The edited second scheme adds the cap and hides every pupil sprite; the third scheme
        // shows them again.
        Assert.False(PupilsShown());
        Run(1f);
        Assert.Contains(SpriteNames(), name => name == "tuxedo_body");
        Assert.True(PupilsShown());
        Run(1f);
        // By 5.5 s the cycle has wrapped back to the first scheme.
        Assert.Contains(SpriteNames(), name => name == "jersey_body");
    }

    [Fact]
    public void TheExitButtonEndsTheGameWithTheSaveWritten()
    {
        Start();
        GameManager.PlayerData.SetBits(42f);
        Click(Find<BetterButton>("ExitButton"));
        // One frame after the click the host has quit, and the save already holds the 42 bits set
        // just before.
        EngineHost.Step(Frame);
        Assert.True(EngineHost.HasQuit);
        Assert.Equal(42f, ReadSave().bits);
    }
}
