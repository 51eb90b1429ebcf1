/*
 * Drives the stream-category and sponsor screens end to end through GameTest. Each test starts the
 * game from a default or edited save, clicks the real buttons, and checks both the visible UI and
 * GameManager.PlayerData. Category buttons and sponsor slots are found by object names with an
 * index, so the order in the scene is part of what is checked. Categories are paid for in bits and
 * sponsor upgrades in clicks. Persistence is checked either by quitting and starting again or by
 * reading the save directly.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class CategoryAndSponsorTests : GameTest
{
    /// <summary>
    /// The lookup takes two steps: first the Transform named CategoryButton plus the index, then
    /// the component searched from it. The component can therefore sit below that object rather
    /// than on it.
    /// </summary>
    private static CategoryButtonComponent Category(int index) => Find<CategoryButtonComponent>(from: Find<Transform>("CategoryButton" + index));

    private static SponsorUpgradeComponent Slot(int index) => Find<SponsorUpgradeComponent>("SponsorSlot" + index);

    /// <summary>
    /// The menu gets three frames after the click before its buttons are read. The category tests
    /// assert selection and cost state straight after this.
    /// </summary>
    private static void OpenStreamMenu()
    {
        Click(Find<SwordSlashStudio.UI.BetterButton>("StreamButton"));
        Run(3 * Frame);
    }

    [Fact]
    public void EmptyUnlockedListAndUnknownCategoryFallBackToTheFirst()
    {
        // The save has an empty unlocked list and an active category that is not unlocked. The
        // second start keeps the default unlocked list, which shows that an unknown active name
        // falls back to FPS on its own.
        StartFrom(save =>
        {
            save.unlockedStreamCategories = new string[0];
            save.activeStreamCategory = "Knitting";
        });
        Assert.Equal(new[] { "FPS" }, GameManager.PlayerData.UnlockedStreamCategories);
        Assert.Equal("FPS", GameManager.PlayerData.ActiveStreamCategory);

        StartFrom(save => save.activeStreamCategory = "Knitting");
        Assert.Equal("FPS", GameManager.PlayerData.ActiveStreamCategory);
    }

    [Fact]
    public void CategoriesAreShownBoughtAndSelected()
    {
        Start();
        OpenStreamMenu();
        var fps = Category(0);
        Assert.True(fps.PurchaseButton.IsSelected);
        Assert.False(fps.CostContent.activeSelf);
        Assert.Equal("0/10", Field<TextMeshProUGUI>(fps, "progressText").text);
        Assert.Equal(200f, Category(1).PurchaseButton.Cost);
        Assert.Equal(500f, Category(2).PurchaseButton.Cost);
        Assert.True(Category(2).CostContent.activeSelf);
        Assert.False(Category(2).PurchaseButton.IsSelected);

        // 150 bits is below the 200 cost of the second category, so the click must leave the
        // active category, the unlocked list and the bits unchanged.
        GameManager.PlayerData.SetBits(150f);
        Click(Category(1).PurchaseButton);
        Assert.Equal("FPS", GameManager.PlayerData.ActiveStreamCategory);
        Assert.Single(GameManager.PlayerData.UnlockedStreamCategories);
        Assert.Equal(150f, GameManager.PlayerData.Bits);

        // With 250 bits the same click buys and selects the category. 250 - 200 leaves 50, and the
        // cost display hides once the category is owned.
        GameManager.PlayerData.SetBits(250f);
        Click(Category(1).PurchaseButton);
        Assert.Equal("MOBA", GameManager.PlayerData.ActiveStreamCategory);
        Assert.Equal(new[] { "FPS", "MOBA" }, GameManager.PlayerData.UnlockedStreamCategories);
        Assert.Equal(50f, GameManager.PlayerData.Bits);
        Assert.True(Category(1).PurchaseButton.IsSelected);
        Assert.False(fps.PurchaseButton.IsSelected);
        Assert.False(Category(1).CostContent.activeSelf);

        // Clicking a category already owned only switches to it, and bits stay at 50.
        Click(fps.PurchaseButton);
        Assert.Equal("FPS", GameManager.PlayerData.ActiveStreamCategory);
        Assert.Equal(50f, GameManager.PlayerData.Bits);
        Assert.True(fps.PurchaseButton.IsSelected);
        Assert.False(Category(1).PurchaseButton.IsSelected);

        // MOBA is selected before quitting, so the restart checks that both the active category
        // and the unlocked list were kept.
        Click(Category(1).PurchaseButton);
        Quit();
        Start();
        Assert.Equal("MOBA", GameManager.PlayerData.ActiveStreamCategory);
        Assert.Equal(new[] { "FPS", "MOBA" }, GameManager.PlayerData.UnlockedStreamCategories);
    }

    [Fact]
    public void TheAutoPlayerBuysTheNextCategoryOnceItCanPay()
    {
        Start(autoplay: true);
        // 199 is one bit short of the 200 cost, so the autoplayer must not buy. At exactly 200 it
        // buys and spends everything, leaving 0. Each 0.6-second run gives it time to act.
        GameManager.PlayerData.SetBits(199f);
        Run(0.6f);
        Assert.Equal(new[] { "FPS" }, GameManager.PlayerData.UnlockedStreamCategories);

        GameManager.PlayerData.SetBits(200f);
        Run(0.6f);
        Assert.Equal(new[] { "FPS", "MOBA" }, GameManager.PlayerData.UnlockedStreamCategories);
        Assert.Equal(0f, GameManager.PlayerData.Bits);
        Assert.False(Category(1).CostContent.activeSelf);
    }

    [Fact]
    public void SponsorSlotsShowRelationshipsInCategoryOrderAndUpgradeWithClicks()
    {
        // The save order differs from the slot order. Slots follow the active category, so
        // Crosshair Energy fills slot 0 although it is second here, and for FPS's two sponsors the
        // third slot stays hidden.
        StartFrom(save => save.sponsorRelationships = new[]
        {
            new SponsorRelationship { name = "Headshot Snacks", level = 1 },
            new SponsorRelationship { name = "Crosshair Energy", level = 2, progress = 0.5f },
            new SponsorRelationship { name = "Minion Mice", level = 1 }
        });
        Assert.Equal("Crosshair Energy", Field<TextMeshProUGUI>(Slot(0), "nameText").text);
        Assert.Equal("Headshot Snacks", Field<TextMeshProUGUI>(Slot(1), "nameText").text);
        Assert.False(Slot(2).gameObject.activeSelf);
        var sponsors = Find<SponsorManager>();
        // In the calls made here, the second argument matches the active category's position: 0
        // for FPS and 1 for MOBA, whichever slot shows the sponsor.
        Assert.Equal(sponsors.GetSponsorUpgradeCost(1, 0), Slot(1).PurchaseButton.Cost);

        // No clicks have been set yet, so the purchase is refused and progress stays at 0.
        Click(Slot(1).PurchaseButton);
        Assert.Equal(0f, GameManager.PlayerData.SponsorRelationships.Single(r => r.name == "Headshot Snacks").progress);

        GameManager.PlayerData.SetClicks(1000);
        // Four paid clicks at level 1 take Headshot Snacks to level 2, and each one costs the
        // level-1 price. The new level is also in the save at once.
        for (int i = 0; i < 4; i++) Click(Slot(1).PurchaseButton);
        Assert.Equal(2, GameManager.PlayerData.GetSponsorLevel("Headshot Snacks"));
        Assert.Equal(1000 - 4 * sponsors.GetSponsorUpgradeCost(1, 0), GameManager.PlayerData.Clicks);
        Assert.Equal(sponsors.GetSponsorUpgradeCost(2, 0), Slot(1).PurchaseButton.Cost);
        Assert.Equal(2, ReadSave().sponsorRelationships.Single(r => r.name == "Headshot Snacks").level);

        // Switching category refills the slots: MOBA's single sponsor moves into slot 0 and slot 1
        // hides.
        GameManager.PlayerData.SetActiveStreamCategory("MOBA");
        Assert.Equal("Minion Mice", Field<TextMeshProUGUI>(Slot(0), "nameText").text);
        Assert.False(Slot(1).gameObject.activeSelf);
        Assert.Equal(sponsors.GetSponsorUpgradeCost(1, 1), Slot(0).PurchaseButton.Cost);
    }

    [Theory]
    [InlineData(true, "DemoCompleteContent")]
    [InlineData(false, "CompleteContent")]
    public void MaxedSponsorShowsCompleteAndLevelZeroCannotBeBought(bool demo, string content)
    {
        // A null config runs the demo, which marks a maxed slot with DemoCompleteContent. The
        // full-game config uses CompleteContent instead. Both have a maximum level of 10.
        var config = demo ? null : FullGameConfig();
        int max = 10;
        StartFrom(save => save.sponsorRelationships = new[]
        {
            new SponsorRelationship { name = "Crosshair Energy", level = max },
            new SponsorRelationship { name = "Recoil Gear", level = 0 }
        }, config);
        Assert.Equal(max, GameManager.GameConfigSponsor.MaximumSponsorLevel);
        Assert.True(Find<Transform>(content, Slot(0).transform).gameObject.activeSelf);
        Assert.False(Slot(0).PurchaseButton.interactable);

        GameManager.PlayerData.SetClicks(1000);
        // A level-0 sponsor cannot be upgraded even with clicks to spend, so both clicks and level
        // stay unchanged.
        Click(Slot(1).PurchaseButton);
        Assert.Equal(1000, GameManager.PlayerData.Clicks);
        Assert.Equal(0, GameManager.PlayerData.GetSponsorLevel("Recoil Gear"));
    }
}
