/*
 * Drives the appearance-preset panel end to end. Each test seeds or starts a save, opens the
 * appearance menu and clicks buttons on grid cells. It then checks the stored presets, the grid as
 * shown and the PNG previews on disk. Rows advances one frame before reading the grid, and Item
 * finds a cell through Rows, so every lookup sees the layout left by the previous action.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanvoNor.UI;
using UnityEngine;
using Xunit;

public class PresetTests : GameTest
{
    /// <summary>
    /// Previews are PNG files named after the preset; the save, overwrite and delete tests check
    /// them directly.
    /// </summary>
    private static string PreviewFolder => Path.Combine(DataPath, "PresetPreviews");

    /// <summary>The grid as the next frame shows it: each row's item names.</summary>
    private static List<List<PresetItemComponent>> Rows()
    {
        Run(Frame);
        var container = Find<Transform>("PresetContainer");
        var rows = new List<List<PresetItemComponent>>();
        for (int r = 0; r < container.childCount; r++)
        {
            var row = container.GetChild(r);
            rows.Add(Enumerable.Range(0, row.childCount).Select(i => row.GetChild(i).GetComponent<PresetItemComponent>()).ToList());
        }
        return rows;
    }

    /// <summary>
    /// Single throws when no cell, or more than one cell, shows the name, so a missing or
    /// duplicated preset fails the test here.
    /// </summary>
    private static PresetItemComponent Item(string name) => Rows().SelectMany(r => r).Single(i => i.NameText.text == name);

    private static void OpenMenu()
    {
        Find<UIMenu>("AppearanceMenu").OpenMenu();
        Run(Frame);
    }

    private static void StartWithPresets(params string[] names)
    {
        // Every seeded preset takes the save's current active appearance, so loading one changes
        // nothing unless a test edits it first.
        StartFrom(save => save.appearancePresets = names.Select(name => new AppearancePreset { presetName = name, appearances = save.activeAppearance }).ToArray());
        OpenMenu();
    }

    [Fact]
    public void ThePanelShowsEachPresetAndAnEmptySlotTwoToARow()
    {
        StartWithPresets("Casual", "Formal");
        var rows = Rows();
        // Two presets plus the trailing empty slot make three cells, split two then one.
        Assert.Equal(new[] { 2, 1 }, rows.Select(r => r.Count));
        Assert.Equal(new[] { "Casual", "Formal", "Empty Slot" }, rows.SelectMany(r => r).Select(i => i.NameText.text));
        // The empty slot has no preset to load, so its load button is hidden.
        Assert.False(Item("Empty Slot").LoadButton.gameObject.activeSelf);
    }

    [Fact]
    public void SavingStoresTheLookAndMakesItsPreview()
    {
        Start();
        OpenMenu();
        Click(Item("Empty Slot").SaveButton);
        var preset = ReadSave().appearancePresets.Single();
        Assert.Matches(@"^Preset \d{4}-\d{2}-\d{2} \d{2}-\d{2}-\d{2}$", preset.presetName);
        Assert.Equal(GameManager.PlayerData.ActiveAppearance.Length, preset.appearances.Length);
        Assert.Equal(new[] { preset.presetName, "Empty Slot" }, Rows().SelectMany(r => r).Select(i => i.NameText.text));

        // The wait gives the preview time to be written; the file must then decode as a 256 by 256
        // image.
        Run(5 * Frame);
        string file = Path.Combine(PreviewFolder, preset.presetName + ".png");
        Assert.True(File.Exists(file));
        var png = new Texture2D(2, 2);
        Assert.True(png.LoadImage(File.ReadAllBytes(file)));
        Assert.Equal((256, 256), (png.width, png.height));
        Assert.Empty(Enumerable.Range(0, Find<Transform>("PresetRootBone").childCount));

        var written = File.GetLastWriteTimeUtc(file);
        Quit();
        Start();
        OpenMenu();
        Run(5 * Frame);
        Assert.Equal(256, Item(preset.presetName).PreviewImage.sprite.texture.width);
        // An unchanged write time after a restart shows that the existing preview was loaded from
        // disk, not rendered again.
        Assert.Equal(written, File.GetLastWriteTimeUtc(file));
    }

    [Fact]
    public void SavingOnAPresetOverwritesItAndTheLimitOnlyStopsNewNames()
    {
        StartWithPresets("A", "B", "C", "D", "E", "F");
        Assert.Equal(6, GameManager.GameConfigPreset.MaxPresets);
        // At six presets the empty slot is still shown, but saving into it adds no seventh preset.
        Click(Item("Empty Slot").SaveButton);
        Assert.Equal(6, ReadSave().appearancePresets.Length);

        Run(20 * Frame);
        var preview = Item("C").PreviewImage.sprite.texture;
        GameManager.PlayerData.UpdateActiveAppearance(new SavedAppearance { appearanceType = AppearanceType.Outfit, appearanceName = "Jersey", layersHSV = new HSV[0] });
        // Saving on an existing cell replaces that preset's appearances under the same name, so
        // the count stays at six and C now holds the Jersey outfit.
        Click(Item("C").SaveButton);
        var c = ReadSave().appearancePresets.Single(p => p.presetName == "C");
        Assert.Equal("Jersey", c.appearances.Single(a => a.appearanceType == AppearanceType.Outfit).appearanceName);
        Assert.Equal(6, ReadSave().appearancePresets.Length);
        Run(10 * Frame);
        // A different texture object after the wait shows that the overwrite also regenerated C's
        // preview.
        Assert.NotSame(preview, Item("C").PreviewImage.sprite.texture);
    }

    [Fact]
    public void LoadingWearsThePresetAndSavesIt()
    {
        StartWithPresets("Gala");
        // The preset is edited in memory so that only its outfit differs from what is worn.
        GameManager.PlayerData.GetAppearancePresets()[0].appearances = GameManager.PlayerData.ActiveAppearance.Select(a => a.appearanceType == AppearanceType.Outfit
            ? new SavedAppearance { appearanceType = AppearanceType.Outfit, appearanceName = "Tuxedo", layersHSV = new[] { new HSV(0, 0, 10) } }
            : a).ToArray();
        Click(Item("Gala").LoadButton);
        Run(Frame);
        Assert.Equal("Tuxedo", ReadSave().activeAppearance.Single(a => a.appearanceType == AppearanceType.Outfit).appearanceName);
        Assert.Contains("tuxedo_body", SpriteNames());
    }

    [Fact]
    public void DeletingRemovesThePresetAndItsPreview()
    {
        StartWithPresets("Old/Look");
        Run(5 * Frame);
        // The slash in the preset name becomes an underscore in the preview file name.
        string file = Path.Combine(PreviewFolder, "Old_Look.png");
        Assert.True(File.Exists(file));
        Click(Item("Old/Look").DeleteButton);
        Assert.Empty(ReadSave().appearancePresets);
        Assert.False(File.Exists(file));
        Assert.Equal(new[] { "Empty Slot" }, Rows().SelectMany(r => r).Select(i => i.NameText.text));
        // Deleting must also drop the cached texture from the private previewCache.
        var cache = Field<Dictionary<string, Texture2D>>(Find<PresetManager>(), "previewCache");
        Assert.Empty(cache);
    }
}
