/*
 * Checks how the game reacts to a desktop driven through Win32Desktop's Desktop: video detection
 * from window titles, sleep after inactivity, screen-colour sampling and portrait dimming.
 * Windows, monitors, cursor and mouse button are set directly, and the game then runs for real
 * seconds so its checks can notice the change. After each change to the windows or the canvas,
 * video detection is given one second plus a frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Win32Desktop;
using Xunit;

public class DesktopTests : GameTest
{
    // The character stands at (1620, 200) in the window, (1620, 880) on the desktop.
    private const int CharacterX = 1620, CharacterY = 880;

    private static ActivityDetection Activity => Find<ActivityDetection>();

    /// <summary>Starts with the dimness setting on "Surroundings": the ring around the character.</summary>
    private static void StartWithRing()
    {
        Start();
        // Stepping the dimness switch back once from its default selects the ring. The default is
        // the full-screen grid, as the grid test asserts.
        Find<SwordSlashStudio.UI.ValueSwitch>("DimnessModeSwitch").Previous();
        Assert.Equal(ScreenColourAnalyzer.SamplingMode.RingAroundCharacter, Find<ScreenColourAnalyzer>().CurrentSamplingMode);
    }
    private static ScreenColourAnalyzer Analyzer => Find<ScreenColourAnalyzer>();

    [Fact]
    public void AVideoWindowOnTheGamesMonitorIsReportedUntilItCloses()
    {
        Start();
        Run(1f);
        Assert.False(Activity.IsVideoActive);
        // A title containing a video keyword, on the game's monitor, counts as video. The
        // spreadsheet, a Netflix window on a second monitor to the right and a hidden YouTube
        // window do not.
        var video = Desktop.OpenWindow("Lofi mix - YouTube", 100, 100, 800, 600, Desktop.Rgb(10, 10, 10));
        Run(1f + Frame);
        Assert.True(Activity.IsVideoActive);
        // With the canvas briefly gone the game's monitor is unknown; the video counts again once it is back.
        var canvas = Find<Canvas>().gameObject;
        canvas.SetActive(false);
        Run(1f + Frame);
        Assert.False(Activity.IsVideoActive);
        canvas.SetActive(true);
        Run(1f + Frame);
        Assert.True(Activity.IsVideoActive);
        Desktop.CloseWindow(video);
        Run(1f + Frame);
        Assert.False(Activity.IsVideoActive);
        // A keyword matches inside a longer word: "stan".
        video = Desktop.OpenWindow("Instant noodles", 100, 100, 800, 600, Desktop.Rgb(10, 10, 10));
        Run(1f + Frame);
        Assert.True(Activity.IsVideoActive);
        Desktop.CloseWindow(video);

        Desktop.OpenWindow("Spreadsheet", 100, 100, 800, 600, Desktop.Rgb(10, 10, 10));
        Desktop.AddMonitor(1920, 0, 1920, 1080);
        Desktop.OpenWindow("Series - Netflix", 2000, 100, 800, 600, Desktop.Rgb(10, 10, 10));
        Desktop.OpenWindow("Hidden - YouTube", 100, 100, 800, 600, Desktop.Rgb(10, 10, 10), false);
        Run(2f);
        Assert.False(Activity.IsVideoActive);
    }

    [Fact]
    public void InactivityPutsTheCharacterToSleepAndInputWakesIt()
    {
        Start();
        var character = Find<CharacterAnimationManager>();
        // One second short of the inactivity duration the character stays Normal. Half a second
        // past it, it is Sleepy, and closed eyes show a frame later. A mouse move wakes it. While
        // a video window is open, the same wait plus five seconds does not put it to sleep.
        Run(Field<float>(Activity, "inactivityDuration") - 1f);
        Assert.Equal(Mood.Normal, character.CurrentMood);
        Run(1.5f);
        Assert.Equal(Mood.Sleepy, character.CurrentMood);
        Run(Frame);
        Assert.Contains(SpriteNames(), name => name == "closed_eyes_lids");

        Input.mousePosition = new Vector3(300f, 300f);
        Run(2 * Frame);
        Assert.Equal(Mood.Normal, character.CurrentMood);
        Assert.Contains(SpriteNames(), name => name == "wide_eyes_white");

        Desktop.OpenWindow("Lofi mix - YouTube", 100, 100, 800, 600, Desktop.Rgb(10, 10, 10));
        Run(Field<float>(Activity, "inactivityDuration") + 5f);
        Assert.Equal(Mood.Normal, character.CurrentMood);
    }

    [Fact]
    public void OnlyANormalCharacterFallsAsleep()
    {
        Start();
        var character = Find<CharacterAnimationManager>();
        float inactivity = Field<float>(Activity, "inactivityDuration");
        // The sponsor game starts 14 seconds before sleep would come. Winning leaves the character
        // Happy, and waiting out the rest of the inactivity time plus two frames must not change
        // that mood.
        Run(inactivity - 14f);
        Find<SponsorGame>().PlaySponsorGame();
        Run(1.5f);
        SponsorGameTests.WinByClicking();
        Run(5f);
        Assert.Equal(Mood.Happy, character.CurrentMood);
        Run(inactivity - Field<float>(Activity, "timeSinceLastActivity") + 2 * Frame);
        Assert.Equal(Mood.Happy, character.CurrentMood);
    }

    [Fact]
    public void TheRingSkipsTheSectorAboveTheCharacter()
    {
        StartWithRing();
        // On a black desktop, the blue shelf above the character lies in the skipped sector. The
        // red window below and the green one to the right are each hit by sampled points. Points
        // reported as grey are left out of the count, so red and green each average 1 over the
        // sampled count, and blue is 0.
        Desktop.SetBackground(Desktop.Rgb(0, 0, 0));
        Desktop.OpenWindow("Shelf", CharacterX - 20, CharacterY - 110, 40, 20, Desktop.Rgb(0, 0, 255));
        Desktop.OpenWindow("Taskbar", CharacterX - 20, CharacterY + 90, 40, 20, Desktop.Rgb(255, 0, 0));
        Desktop.OpenWindow("Chat", CharacterX + 90, CharacterY - 10, 20, 20, Desktop.Rgb(0, 255, 0));
        Run(0.5f);
        int sampled = Analyzer.SampledColors.Length - Array.FindAll(Analyzer.SampledColors, c => c == Color.gray).Length;
        Assert.Equal(0f, Analyzer.AverageColor.b);
        Assert.Equal(1f / sampled, Analyzer.AverageColor.r, 4);
        Assert.Equal(1f / sampled, Analyzer.AverageColor.g, 4);
    }

    [Fact]
    public void TheGridSamplesItsMonitorAtEvenSpacing()
    {
        Start();
        Desktop.SetBackground(Desktop.Rgb(0, 0, 0));
        Assert.Equal(ScreenColourAnalyzer.SamplingMode.FullScreenGrid, Analyzer.CurrentSamplingMode);
        // The padded region is 1820x980 from (50, 50); the first of 4x3 samples is at (414, 295).
        Desktop.OpenWindow("Note", 405, 285, 20, 20, Desktop.Rgb(255, 255, 255));
        Run(0.5f);
        Assert.Equal(1f / 12f, Analyzer.AverageColor.r, 4);
        Assert.Equal(1f / 12f, Analyzer.AverageBrightness, 4);
    }

    [Fact]
    public void DimmingFollowsTheScreenWhileAVideoPlays()
    {
        StartWithRing();
        var portrait = Find<RawImage>("PortraitImage");
        // While the full-screen video plays on 51/255 grey, the portrait's red settles at 0.25. A
        // 204/255 window around the character lifts it to 0.8. Turning dimming off restores white.
        Desktop.OpenWindow("Movie night - Netflix", 0, 0, 1920, 1080, Desktop.Rgb(51, 51, 51));
        Run(2f);
        Assert.True(Activity.IsVideoActive);
        Assert.Equal(0.25f, portrait.color.r, 3);

        Desktop.OpenWindow("Bright", CharacterX - 300, CharacterY - 300, 600, 600, Desktop.Rgb(204, 204, 204));
        Run(1f);
        Assert.Equal(0.8f, portrait.color.r, 3);

        Find<CharacterBrightnessDimmer>().SetDimmingEnabled(false);
        Run(1f);
        Assert.Equal(Color.white, portrait.color);
    }
}
