/*
 * Checks the appearance menu's colour panel. Layer buttons open it, and a colour can then be set
 * through sliders, typed fields, a hex field, a spectrum drag, swatches, a desktop dropper, reset
 * or randomise. Every test checks that the sliders, the layer button, the character's sprite
 * colours and the save stay in step. Colours are written as HSV in degrees and percent and
 * converted by Rgb. Slider values are rounded so float noise cannot fail the tuple comparisons.
 * Sprite updates are throttled, so most steps run a frame before asserting.
 */
using System.Linq;
using LanvoNor.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Win32Desktop;
using Xunit;

public class ColourTests : GameTest
{
    /// <summary>
    /// Sliders are found by their name plus the Slider suffix, and fields and layer buttons by
    /// exact name. A layer's shown colour is the Image named Colour under its button.
    /// </summary>
    private static Slider Slider(string name) => Find<Slider>(name + "Slider");
    private static TMP_InputField Field(string name) => Find<TMP_InputField>(name);
    private static SwordSlashStudio.UI.BetterButton Layer(int index) => Find<SwordSlashStudio.UI.BetterButton>("LayerColour" + index);
    private static Color LayerColour(int index) => Find<Image>("Colour", Layer(index).transform).color;

    /// <summary>
    /// Single throws unless exactly one sprite has the name, so every sprite name checked must
    /// appear once on the character.
    /// </summary>
    private static Color Sprite(string name) => CharacterSprites().Single(s => s.sprite.name == name).color;

    /// <summary>
    /// Hue is taken as 0–360 and saturation and value as 0–100, then scaled to the 0–1 range
    /// HSVToRGB expects. For example, Rgb(210, 50, 60) passes 0.583, 0.5 and 0.6.
    /// </summary>
    private static Color Rgb(float h, float s, float v) => Color.HSVToRGB(h / 360f, s / 100f, v / 100f);

    /// <summary>
    /// This reads the save file, not the live data, so any assertion made through it also proves
    /// the change was written.
    /// </summary>
    private static HSV[] SavedLayers(AppearanceType type) => ReadSave().activeAppearance.Single(a => a.appearanceType == type).layersHSV;

    /// <summary>
    /// Opens the menu, picks the type's first mode button, then picks the layer. It waits a frame
    /// after each step so the panel is built before its controls are used.
    /// </summary>
    private static void OpenLayer(AppearanceType type, int layer)
    {
        Find<UIMenu>("AppearanceMenu").OpenMenu();
        Click(Find<BetterButton>($"Mode{type}0"));
        Run(Frame);
        Click(Layer(layer));
        Run(Frame);
    }

    private static (float h, float s, float v) Sliders() =>
        (Round(Slider("hue").value), Round(Slider("saturation").value), Round(Slider("brightness").value));

    /// <summary>
    /// With two decimal places, a slider at 49.999 compares equal to 50.
    /// </summary>
    private static float Round(float value) => (float)System.Math.Round(value, 2);

    /// <summary>Selects all of the field's text and types over it, a character a frame.</summary>
    private static void Retype(TMP_InputField field, string text)
    {
        // Clearing the field first and typing one character per frame lets the field check each
        // character as a user's typing would. Deactivating then submits the value, and the last
        // frame lets the change apply.
        field.text = "";
        foreach (char c in text)
        {
            Run(Frame);
            field.Type(c.ToString());
        }
        field.DeactivateInputField();
        Run(Frame);
    }

    [Fact]
    public void LayerButtonsOpenThePanelAndTheSpectrumRecoloursAndSaves()
    {
        Start();
        OpenLayer(AppearanceType.Outfit, 0);
        // Layer 0 starts at 210/50/60 and layer 1 can be used, while layer 2 is disabled and shows
        // clear. This outfit therefore has two colourable layers.
        Assert.Equal(Rgb(210, 50, 60), LayerColour(0));
        Assert.True(Layer(1).interactable);
        Assert.False(Layer(2).interactable);
        Assert.Equal(Color.clear, LayerColour(2));
        Assert.True(Find<Transform>("ColourPanel").gameObject.activeSelf);
        Assert.Equal((210f, 50f, 60f), Sliders());

        var spectrum = Find<SwordSlashStudio.UI.BetterButton>("Spectrum");
        // The spectrum is a 256-pixel square centred on screen point (960, 540). Saturation runs
        // across it and brightness up it. The press 128 up and right gives 100/100. The drag to
        // 128 left at mid height gives 0 saturation and 50 brightness, shown as #808080. Hue does
        // not change.
        Input.mousePosition = new Vector3(960f + 128f, 540f + 128f);
        spectrum.OnPointerDown(new PointerEventData(null));
        Run(Frame);
        Assert.Equal((210f, 100f, 100f), Sliders());
        Assert.Equal(Rgb(210, 100, 100), Sprite("hoodie_body"));
        Input.mousePosition = new Vector3(960f - 128f, 540f);
        spectrum.OnDrag(new PointerEventData(null));
        spectrum.OnPointerUp(new PointerEventData(null));
        Run(Frame);
        Assert.Equal((210f, 0f, 50f), Sliders());
        Assert.Equal("#808080", Field("HexInput").text);
        Assert.Equal(Rgb(210, 0, 50), Sprite("hoodie_body"));
        // Undo is enabled while the panel holds an edit. Leaving the panel clears the undo
        // history, stores the colour as swatch 0 and saves both layers; the untouched second layer
        // keeps 0/0/90.
        Assert.True(Find<BetterButton>("Undo").interactable);

        Click(Find<SwordSlashStudio.UI.BetterButton>("ExitColours"));
        Assert.Equal(Rgb(210, 0, 50), Find<Image>("Colour", Find<Transform>("Swatch0")).color);
        Assert.False(Find<BetterButton>("Undo").interactable);
        var saved = SavedLayers(AppearanceType.Outfit);
        Assert.Equal((210f, 0f, 50f), (saved[0].h, saved[0].s, saved[0].v));
        Assert.Equal((0f, 0f, 90f), (saved[1].h, saved[1].s, saved[1].v));
    }

    [Fact]
    public void SlidersTypedValuesAndHexMoveTheOtherSelectors()
    {
        Start();
        OpenLayer(AppearanceType.Outfit, 1);
        // Layer 1 is the trim, which starts at 0/0/90. After a frame, a slider change shows in its
        // typed field and on the trim sprite.
        Slider("hue").value = 120f;
        Run(Frame);
        Assert.Equal("120", Field("hueInput").text);
        Assert.Equal(Rgb(120, 0, 90), Sprite("hoodie_trim"));

        // Typed values are clamped, so a saturation of 150 becomes 100. An empty brightness field
        // keeps the previous 90.
        Retype(Field("saturationInput"), "150");
        Assert.Equal(100f, Slider("saturation").value);
        Retype(Field("brightnessInput"), "");
        Assert.Equal(90f, Slider("brightness").value);
        Assert.Equal(Rgb(120, 100, 90), Sprite("hoodie_trim"));
        var handle = (RectTransform)Find<Transform>("Handle");
        // The handle sits at saturation across and brightness up, within a 256-pixel square
        // centred on zero. 100% saturation gives x = 128, and 90% brightness gives y = 0.9 × 256 −
        // 128 = 102.4.
        Assert.Equal(new Vector2(128f, 0.9f * 256f - 128f), handle.anchoredPosition);

        // A six-digit hex code sets all three sliders: ff0000 is hue 0, saturation 100, brightness
        // 100. The three-digit "abc" is not applied, so the sliders stay on red.
        Retype(Field("HexInput"), "ff0000");
        Assert.Equal("#ff0000", Field("HexInput").text);
        Assert.Equal((0f, 100f, 100f), Sliders());
        Assert.Equal(new Color(1f, 0f, 0f), Sprite("hoodie_trim"));

        Retype(Field("HexInput"), "abc");
        Assert.Equal((0f, 100f, 100f), Sliders());
    }

    [Fact]
    public void SwatchesUndoAndRedoRecolour()
    {
        Start();
        OpenLayer(AppearanceType.Outfit, 0);
        // Swatch 1 starts white, 0/0/100. Undo goes back to the layer's own colour, Redo puts
        // white back, and after that there is nothing left to redo.
        Click(Find<BetterButton>("Swatch1"));
        Run(Frame);
        Assert.Equal((0f, 0f, 100f), Sliders());
        Assert.Equal(Color.white, Sprite("hoodie_body"));

        Click(Find<BetterButton>("Undo"));
        Run(Frame);
        Assert.Equal((210f, 50f, 60f), Sliders());
        Assert.Equal(Rgb(210, 50, 60), Sprite("hoodie_body"));
        Click(Find<BetterButton>("Redo"));
        Run(Frame);
        Assert.Equal(Color.white, Sprite("hoodie_body"));
        Assert.False(Find<BetterButton>("Redo").interactable);
    }

    [Fact]
    public void TheDropperPicksTheDesktopColourOnAFreshPress()
    {
        Start();
        OpenLayer(AppearanceType.Outfit, 0);
        // The Photo window puts green under the cursor. A button already held when the dropper
        // starts does not pick, so the sliders are unchanged after half a second. After the
        // release the dropper's preview shows green. A fresh press then picks it as 120/100/100
        // and the dropper can be used again.
        Desktop.OpenWindow("Photo", 100, 100, 200, 200, Desktop.Rgb(0, 255, 0));
        Desktop.SetCursor(150, 150);
        Desktop.SetLeftButton(true);
        Click(Find<BetterButton>("Dropper"));
        Run(0.5f);
        Assert.Equal((210f, 50f, 60f), Sliders());

        Desktop.SetLeftButton(false);
        Run(Frame);
        Assert.Equal(new Color(0f, 1f, 0f), Find<Image>("Colour", Find<Transform>("Dropper")).color);
        Desktop.SetLeftButton(true);
        Run(2 * Frame);
        Desktop.SetLeftButton(false);
        Assert.Equal((120f, 100f, 100f), Sliders());
        Assert.Equal(new Color(0f, 1f, 0f), Sprite("hoodie_body"));
        Assert.True(Find<BetterButton>("Dropper").interactable);
    }

    [Fact]
    public void TheSkinButtonTintsTheHeadAndBothBodyLayers()
    {
        Start();
        Find<UIMenu>("AppearanceMenu").OpenMenu();
        // The skin colour starts at 30/35/95 and is applied unchanged to the head and body layer
        // 1. Body layer 2 gets a different colour worked out from it: at hue 20 it is 15/45/75.
        Click(Find<SwordSlashStudio.UI.BetterButton>("SkinColour"));
        Assert.Equal((30f, 35f, 95f), Sliders());
        Slider("hue").value = 20f;
        Run(Frame);
        Assert.Equal(Rgb(20, 35, 95), Sprite("round_head_skin"));
        Assert.Equal(Rgb(20, 35, 95), Find<SpriteRenderer>("BodyLayer1").color);
        Assert.Equal(Rgb(15, 45, 75), Find<SpriteRenderer>("BodyLayer2").color);

        // A drag's last change inside the throttle window is applied on release, and recorded.
        Slider("hue").value = 40f;
        Slider("hue").value = 50f;
        Slider("hue").GetComponent<EventTrigger>().OnPointerUp(new PointerEventData(null));
        Run(Frame);
        Assert.Equal(Rgb(50, 35, 95), Sprite("round_head_skin"));
        // The undo and redo round trip must land on hue 50 rather than 40.
        Click(Find<BetterButton>("Undo"));
        Run(Frame);
        Click(Find<BetterButton>("Redo"));
        Assert.Equal(Rgb(50, 35, 95), Sprite("round_head_skin"));
    }

    [Fact]
    public void ResetAndRandomiseRecolourSaveAndRefreshThePanel()
    {
        Start();
        OpenLayer(AppearanceType.Outfit, 0);
        // Reset brings back the layer's default colour after an edit, saves it and refreshes the
        // sliders.
        Slider("hue").value = 10f;
        Run(Frame);
        Click(Find<SwordSlashStudio.UI.BetterButton>("ResetColours"));
        Assert.Equal((210f, 50f, 60f), Sliders());
        Assert.Equal(Rgb(210, 50, 60), Sprite("hoodie_body"));
        Assert.Equal(210f, SavedLayers(AppearanceType.Outfit)[0].h);

        Click(Find<SwordSlashStudio.UI.BetterButton>("RandomiseColours"));
        var saved = SavedLayers(AppearanceType.Outfit);
        // Six random values all matching the reset colours is practically impossible.
        Assert.NotEqual(new[] { (210f, 50f, 60f), (0f, 0f, 90f) }, saved.Select(c => (c.h, c.s, c.v)));
        // The sliders must show the saved first layer to within 0.01, and the trim sprite must
        // show the saved second layer.
        Assert.Equal(saved[0].h, Slider("hue").value, 0.01f);
        Assert.Equal(saved[0].s, Slider("saturation").value, 0.01f);
        Assert.Equal(saved[0].v, Slider("brightness").value, 0.01f);
        Assert.Equal(Rgb(saved[1].h, saved[1].s, saved[1].v), Sprite("hoodie_trim"));
    }

    [Fact]
    public void HexInputTakesOnlyHexDigitsAfterTheHash()
    {
        Start();
        OpenLayer(AppearanceType.Outfit, 0);
        var hex = Field("HexInput");
        hex.text = "";
        // The field keeps its leading hash, drops characters that are not hex digits, lowercases
        // letters and stops at six digits. "zq12" leaves #12, and of "AB34FF" only "ab34" still
        // fits, giving #12ab34, seven characters long.
        hex.Type("zq12");
        Assert.Equal("#12", hex.text);
        hex.Type("AB34FF");
        Assert.Equal("#12ab34", hex.text);
        Assert.Equal(7, hex.text.Length);
    }

    [Fact]
    public void HistoryCutsTheBranchAfterUndoAndKeepsTenSteps()
    {
        Start();
        OpenLayer(AppearanceType.Outfit, 0);
        // Starting at 210, twelve typed hues from 10 to 120 are recorded. Twelve undos stop at 30,
        // the oldest of the ten states kept, so 30 through 120. Redo moves to 40, and typing 300
        // then removes the redo branch, so the following undo returns to 40.
        for (int i = 1; i <= 12; i++)
        {
            Retype(Field("hueInput"), (i * 10).ToString());
        }
        for (int i = 0; i < 12; i++) Click(Find<BetterButton>("Undo"));
        Run(Frame);
        Assert.Equal(30f, Slider("hue").value);

        Click(Find<BetterButton>("Redo"));
        Retype(Field("hueInput"), "300");
        Assert.False(Find<BetterButton>("Redo").interactable);
        Click(Find<BetterButton>("Undo"));
        Run(Frame);
        Assert.Equal(40f, Slider("hue").value);
    }

    [Fact]
    public void ASwatchUsedAgainMovesToTheFront()
    {
        Start();
        OpenLayer(AppearanceType.Outfit, 0);
        var exit = Find<SwordSlashStudio.UI.BetterButton>("ExitColours");
        // Each round opens layer 0, types a hue and leaves, which adds a swatch. Using hue 10 a
        // second time moves that swatch to the front rather than adding a copy. The order ends as
        // 10, 20, then the white swatch that was there before.
        foreach (var hue in new[] { "10", "20", "10" })
        {
            Click(Layer(0));
            Retype(Field("hueInput"), hue);
            Click(exit);
        }
        Color Swatch(int i) => Find<Image>("Colour", Find<Transform>("Swatch" + i)).color;
        Assert.Equal(Rgb(10, 50, 60), Swatch(0));
        Assert.Equal(Rgb(20, 50, 60), Swatch(1));
        Assert.Equal(Color.white, Swatch(2));
    }

    [Fact]
    public void ChangesWithinSixteenMillisecondsWaitForTheNext()
    {
        Start();
        OpenLayer(AppearanceType.Outfit, 0);
        // Two changes at the same instant: the first reaches the sprite at once, while the second
        // only shows on the layer button. Once a frame has passed, the next change reaches the
        // sprite straight away.
        Slider("hue").value = 100f;
        Slider("hue").value = 200f;
        Assert.Equal(Rgb(100, 50, 60), Sprite("hoodie_body"));
        Assert.Equal(Rgb(200, 50, 60), LayerColour(0));
        Run(Frame);
        Slider("hue").value = 250f;
        Assert.Equal(Rgb(250, 50, 60), Sprite("hoodie_body"));
    }

    [Fact]
    public void LayerButtonsFollowTheColourableLayersInOrder()
    {
        Start();
        // The eyes have a single colourable layer, the lashes. Brightness 80 tints
        // wide_eyes_lashes, and wide_eyes_white stays white.
        OpenLayer(AppearanceType.Eyes, 0);
        Assert.False(Layer(1).interactable);
        Slider("brightness").value = 80f;
        Run(Frame);
        Assert.Equal(Rgb(0, 0, 80), Sprite("wide_eyes_lashes"));
        Assert.Equal(Color.white, Sprite("wide_eyes_white"));
    }

    [Fact]
    public void TheSkinColourIsSavedWhenThePanelIsLeft()
    {
        Start();
        Find<UIMenu>("AppearanceMenu").OpenMenu();
        Click(Find<SwordSlashStudio.UI.BetterButton>("SkinColour"));
        // Leaving the panel and closing the menu happen before quitting. After the restart, a hue
        // of 2 is read back from the save for the head layer and applied to the head and body
        // layer 1.
        Slider("hue").value = 2f;
        Run(Frame);
        Click(Find<SwordSlashStudio.UI.BetterButton>("ExitColours"));
        Find<UIMenu>("AppearanceMenu").CloseMenu();
        Quit();

        Start();
        Assert.Equal(2f, SavedLayers(AppearanceType.Head)[0].h);
        Assert.Equal(Rgb(2, 35, 95), Sprite("round_head_skin"));
        Assert.Equal(Rgb(2, 35, 95), Find<SpriteRenderer>("BodyLayer1").color);
    }

    [Fact]
    public void ARecolourOutlastsSleepOnEyesTheSaveCheckPutOn()
    {
        // The save names Star Eyes for the eyes, but the sprite checked is wide_eyes_lashes. A
        // recolour made there must still show after the mood goes to Sleepy and back to Normal.
        StartFrom(save => save.activeAppearance = save.activeAppearance.Select(a => a.appearanceType != AppearanceType.Eyes ? a
            : new SavedAppearance { appearanceType = AppearanceType.Eyes, appearanceName = "Star Eyes" }).ToArray());
        OpenLayer(AppearanceType.Eyes, 0);
        Slider("saturation").value = 100f;
        Run(Frame);
        Click(Find<SwordSlashStudio.UI.BetterButton>("ExitColours"));

        var character = Find<CharacterAnimationManager>();
        character.SetMood(Mood.Sleepy);
        character.SetMood(Mood.Normal);
        Run(Frame);
        Assert.Equal(Rgb(0, 100, 15), Sprite("wide_eyes_lashes"));
    }
}
