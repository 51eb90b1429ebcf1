/*
 * Checks the character's look from save to screen. The tests cover the save verifier's repairs,
 * the sprites spawned for each worn item with their sorting, colours and mask, and the appearance
 * menu's grid, previews, purchases and mood overrides. Worn reads the save file itself, and Grid
 * walks the menu's rows of items. OpenMode goes through the AppearanceMenu and a Mode button, so
 * the grid always belongs to one type and slot.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanvoNor.UI;
using TMPro;
using UnityEngine;
using Xunit;

public class AppearanceTests : GameTest
{
    /// <summary>The character's sprites as the next frame shows them.</summary>
    private static List<SpriteRenderer> Sprites()
    {
        Run(Frame);
        return CharacterSprites();
    }

    /// <summary>
    /// Single fails the test when no sprite, or more than one, has the name, so a missing or
    /// doubled layer is caught.
    /// </summary>
    private static SpriteRenderer Sprite(string name) => Sprites().Single(s => s.sprite.name == name);

    /// <summary>
    /// Reads the saved file rather than PlayerData, so a passing check means the choice was
    /// written. A slot with no entry or with two entries fails Single.
    /// </summary>
    private static SavedAppearance Worn(AppearanceType type, int slot = 0) =>
        ReadSave().activeAppearance.Single(a => a.appearanceType == type && a.slotIndex == slot);

    private static void OpenMode(AppearanceType type, int slot = 0)
    {
        Find<UIMenu>("AppearanceMenu").OpenMenu();
        // Button names join the type and the slot, such as ModeAccessory1 for the second accessory
        // slot.
        Click(Find<BetterButton>($"Mode{type}{slot}"));
    }

    /// <summary>The grid's shown items, in order, as name and whether it is locked.</summary>
    private static List<(string name, bool locked, AppearanceItemComponent item)> Grid()
    {
        // Inactive rows and inactive items are skipped. An item counts as locked while its
        // LockedOverlay child is active.
        var rows = Find<Transform>("Items");
        var items = new List<(string, bool, AppearanceItemComponent)>();
        for (int r = 0; r < rows.childCount; r++)
        {
            var row = rows.GetChild(r);
            if (!row.gameObject.activeSelf) continue;
            for (int i = 0; i < row.childCount; i++)
            {
                var item = row.GetChild(i).GetComponent<AppearanceItemComponent>();
                if (item.gameObject.activeSelf) items.Add((item.AppearanceName, Find<Transform>("LockedOverlay", item.transform).gameObject.activeSelf, item));
            }
        }
        return items;
    }

    [Fact]
    public void VerifierRepairsTheSaveAndWritesOnlyWhenItChangedSomething()
    {
        StartFrom(save =>
        {
            // The edited save has no mouth entry, a Spacesuit outfit in slot 0, and only Spacesuit
            // and Cap unlocked. The verifier must bring back Hoodie and Smile, drop Spacesuit from
            // the unlocked list, keep Cap and add Round Head.
            save.activeAppearance = save.activeAppearance
                .Where(a => a.appearanceType != AppearanceType.Mouth)
                .Select(a => a.appearanceType == AppearanceType.Outfit ? new SavedAppearance { appearanceType = AppearanceType.Outfit, appearanceName = "Spacesuit" } : a)
                .ToArray();
            save.unlockedAppearances = new[]
            {
                new UnlockedAppearance { appearanceType = AppearanceType.Outfit, appearanceName = "Spacesuit" },
                new UnlockedAppearance { appearanceType = AppearanceType.Accessory, appearanceName = "Cap" }
            };
        });
        Assert.Equal("Hoodie", Worn(AppearanceType.Outfit).appearanceName);
        Assert.Equal("Smile", Worn(AppearanceType.Mouth).appearanceName);
        var unlocked = ReadSave().unlockedAppearances.Select(u => u.appearanceName).ToList();
        Assert.DoesNotContain("Spacesuit", unlocked);
        Assert.Contains("Cap", unlocked);
        Assert.Contains("Round Head", unlocked);
        Assert.Contains(Sprites(), s => s.sprite.name == "hoodie_body");

        // The second start begins from the repaired file, so nothing is left to fix, and the bytes
        // after a second of play must match.
        Quit();
        byte[] before = File.ReadAllBytes(SaveManager.SavePath);
        Start();
        Run(1f);
        Assert.Equal(before, File.ReadAllBytes(SaveManager.SavePath));
    }

    [Fact]
    public void SavedLookIsSpawnedLayerByLayerWithSortingColoursAndMask()
    {
        Start();
        // The expected count is every layer of the only Head item, plus one sprite for each worn
        // item that is neither the head nor None, plus two more.
        var layers = Resources.LoadAll<AppearanceItemData>("Appearance/Head").Single().Appearance.layers.Length
            + GameManager.PlayerData.ActiveAppearance.Sum(a => a.appearanceType == AppearanceType.Head || a.appearanceName == "None" ? 0 : 1)
            + 2;
        Assert.Equal(layers, Sprites().Count);

        // Within the head, the skin is at order 0 and its outline at 1. The skin is tinted from
        // hue 30°, saturation 0.35 and value 0.95.
        var skin = Sprite("round_head_skin");
        Assert.Equal("Head", skin.sortingLayerName);
        Assert.Equal(0, skin.sortingOrder);
        Assert.Equal(1, Sprite("round_head_outline").sortingOrder);
        Assert.Equal(Color.HSVToRGB(30 / 360f, 0.35f, 0.95f), skin.color);
        // Other items use their own sorting layers: the hoodie trim is at order 9001 on
        // Outfit_Front, and the headset band is at 11000 on Accessory.
        var trim = Sprite("hoodie_trim");
        Assert.Equal("Outfit_Front", trim.sortingLayerName);
        Assert.Equal(9001, trim.sortingOrder);
        Assert.Equal(11000, Sprite("headset_band").sortingOrder);
        Assert.Equal("Accessory", Sprite("headset_band").sortingLayerName);

        // The mask on the eye whites spans from the left pupil's sorting layer at the back to the
        // right pupil's at the front. Both pupils show only inside it, and the hoodie body ignores
        // masks.
        var mask = Sprite("wide_eyes_white").GetComponent<SpriteMask>();
        Assert.Equal((SortingLayer.NameToID(Sprite("left_round_pupil").sortingLayerName), SortingLayer.NameToID(Sprite("right_round_pupil").sortingLayerName)),
            (mask.backSortingLayerID, mask.frontSortingLayerID));
        Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, Sprite("left_round_pupil").maskInteraction);
        Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, Sprite("right_round_pupil").maskInteraction);
        Assert.Equal(SpriteMaskInteraction.None, Sprite("hoodie_body").maskInteraction);
    }

    [Fact]
    public void TheScenesButtonsOpenAndCloseEveryMenu()
    {
        Start();
        void Press(string name) => Click(Find<SwordSlashStudio.UI.BetterButton>(name));
        Color Border(AppearanceItemComponent item) => Field<UnityEngine.UI.Image>(item, "borderImage").color;
        // Each menu is opened and closed by its buttons. The loop stops with the Appearance menu
        // left open, so the grid checks below read its items.
        foreach (var menu in new[] { "Stream", "Conversion", "Settings", "Appearance" })
        {
            Press(menu + "Button");
            Assert.True(Find<UIMenu>(menu + "Menu").gameObject.activeSelf);
            if (menu == "Appearance") break;
            Press(menu + "CloseButton");
            Assert.False(Find<UIMenu>(menu + "Menu").gameObject.activeSelf);
        }
        Assert.Equal(Find<RectTransform>("SettingsAnchor").position, Find<RectTransform>("SettingsPanel").position);
        var grid = Grid();
        // With the menu just opened, the grid lists None, Cap and Headset, and the worn Headset
        // has the gold border (1, 0.8, 0.2).
        Assert.Equal(new[] { "None", "Cap", "Headset" }, grid.Select(g => g.name));
        Assert.Equal(new Color(1f, 0.8f, 0.2f), Border(grid[2].item));
        // Clicking Cap turns the Headset's border white and Cap's grey and shows cap_cap; closing
        // the menu takes cap_cap off again.
        Click(grid[1].item.Button);
        Assert.Equal((Color.white, new Color(0.6f, 0.6f, 0.6f)), (Border(grid[2].item), Border(grid[1].item)));
        Assert.Contains("cap_cap", SpriteNames());
        Press("AppearanceCloseButton");
        Assert.False(Find<UIMenu>("AppearanceMenu").gameObject.activeSelf);
        Assert.DoesNotContain(Sprites(), s => s.sprite.name == "cap_cap");
    }

    [Fact]
    public void GridShowsTheTypesItemsWearsUnlockedOnesAndPreviewsLockedOnes()
    {
        Start();
        OpenMode(AppearanceType.Outfit);
        var grid = Grid();
        // Only Hoodie is unlocked, and because it is worn it starts selected.
        Assert.Equal(new[] { ("Hoodie", false), ("Jersey", true), ("Tuxedo", true) }, grid.Select(g => (g.name, g.locked)));
        Assert.True(grid[0].item.Button.IsSelected);

        // Clicking a locked item previews it: the text shows its name with a question mark, the
        // price is 300 and its sprite appears. The save still holds Hoodie, and Hoodie loses its
        // selection.
        Click(grid[1].item.Button);
        Assert.Equal("Jersey?", Find<TextMeshProUGUI>("ItemText").text);
        Assert.True(Find<Transform>("PurchaseUI").gameObject.activeSelf);
        Assert.Equal(300f, Find<PurchaseButton>("PurchaseButton").Cost);
        Assert.Contains(Sprites(), s => s.sprite.name == "jersey_body");
        Assert.Equal("Hoodie", Worn(AppearanceType.Outfit).appearanceName);
        Assert.False(grid[0].item.Button.IsSelected);

        // Tuxedo shows the demo panel in place of the purchase panel, and closing the menu brings
        // the worn Hoodie back.
        Click(grid[2].item.Button);
        Assert.True(Find<Transform>("DemoUI").gameObject.activeSelf);
        Assert.False(Find<Transform>("PurchaseUI").gameObject.activeSelf);

        Find<UIMenu>("AppearanceMenu").CloseMenu();
        Assert.Contains(Sprites(), s => s.sprite.name == "hoodie_body");
        Assert.DoesNotContain(Sprites(), s => s.sprite.name.StartsWith("tuxedo"));
    }

    [Fact]
    public void NoneComesFirstForAccessoriesAndItemsWornInOtherSlotsAreLeftOut()
    {
        Start();
        // Headset is missing from slot 1's grid because it is worn in another slot.
        OpenMode(AppearanceType.Accessory, 1);
        Assert.Equal(new[] { "None", "Cap" }, Grid().Select(g => g.name));

        OpenMode(AppearanceType.FaceFeature);
        var grid = Grid();
        Assert.Equal(new[] { "None", "Blush", "Freckles" }, grid.Select(g => g.name));
        // None is listed first. Choosing it saves the item None and removes the freckles sprite;
        // choosing Freckles saves it and shows it again.
        Click(grid[0].item.Button);
        Assert.Equal("None", Worn(AppearanceType.FaceFeature).appearanceName);
        Assert.DoesNotContain(Sprites(), s => s.sprite.name == "freckles_dots");

        Click(grid[2].item.Button);
        Assert.Equal("Freckles", Worn(AppearanceType.FaceFeature).appearanceName);
        Assert.Contains(Sprites(), s => s.sprite.name == "freckles_dots");
    }

    [Fact]
    public void BuyingUnlocksTheItemAndItsLinkedItemAndWearsBoth()
    {
        Start();
        OpenMode(AppearanceType.HairFront);
        var longFringe = Grid().Single(g => g.name == "Long Fringe").item;
        Click(longFringe.Button);
        // The prompt names Long Hair rather than the clicked Long Fringe.
        Assert.Equal("Long Hair?", Find<TextMeshProUGUI>("ItemText").text);
        var purchase = Find<PurchaseButton>("PurchaseButton");

        // 100 bits is not enough, so the bits and the lock stay as they were. With 200 bits the
        // purchase leaves 50, so the price is 150.
        GameManager.PlayerData.SetBits(100f);
        Click(purchase);
        Assert.Equal(100f, GameManager.PlayerData.Bits);
        Assert.False(GameManager.PlayerData.IsAppearanceUnlocked(AppearanceType.HairFront, "Long Fringe"));

        GameManager.PlayerData.SetBits(200f);
        Click(purchase);
        Assert.Equal(50f, GameManager.PlayerData.Bits);
        Assert.True(GameManager.PlayerData.IsAppearanceUnlocked(AppearanceType.HairFront, "Long Fringe"));
        // One purchase unlocks and wears both Long Fringe and its linked Long Back, and it hides
        // the item's locked overlay.
        Assert.True(GameManager.PlayerData.IsAppearanceUnlocked(AppearanceType.HairBack, "Long Back"));
        Assert.Equal("Long Fringe", Worn(AppearanceType.HairFront).appearanceName);
        Assert.Equal("Long Back", Worn(AppearanceType.HairBack).appearanceName);
        Assert.False(Find<Transform>("LockedOverlay", longFringe.transform).gameObject.activeSelf);

        Find<UIMenu>("AppearanceMenu").CloseMenu();
        Assert.Contains(Sprites(), s => s.sprite.name == "long_back_hair");
    }

    [Fact]
    public void MoodOverridesShowWithoutSavingAndWearOff()
    {
        Start();
        var character = Find<CharacterAnimationManager>();
        // A happy mood swaps the Smile lips for the big grin on screen only; the saved mouth stays
        // Smile.
        character.SetMood(Mood.Happy);
        Assert.Contains(Sprites(), s => s.sprite.name == "big_grin_grin");
        Assert.DoesNotContain(Sprites(), s => s.sprite.name == "smile_lips");
        Assert.Equal("Smile", Worn(AppearanceType.Mouth).appearanceName);

        // One frame past the private moodDuration, the mood is Normal again and the saved mouth is
        // shown.
        Run(Field<float>(character, "moodDuration") + Frame);
        Assert.Equal(Mood.Normal, character.CurrentMood);
        Assert.Contains(Sprites(), s => s.sprite.name == "smile_lips");
        Assert.DoesNotContain(Sprites(), s => s.sprite.name == "big_grin_grin");
    }

    [Fact]
    public void ALockedItemPreviewedInAnEmptySlotIsTakenOffWhenTheMenuCloses()
    {
        Start();
        // The save bytes are taken before the menu opens, to prove that previewing Cap in the
        // empty slot 2 and closing the menu write nothing.
        byte[] before = File.ReadAllBytes(SaveManager.SavePath);
        OpenMode(AppearanceType.Accessory, 2);
        Click(Grid().Single(g => g.name == "Cap").item.Button);
        Assert.Contains(Sprites(), s => s.sprite.name.StartsWith("cap"));

        Find<UIMenu>("AppearanceMenu").CloseMenu();
        Assert.DoesNotContain(Sprites(), s => s.sprite.name.StartsWith("cap"));
        Assert.Equal(before, File.ReadAllBytes(SaveManager.SavePath));
    }
}
