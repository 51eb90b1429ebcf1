/*
 * Checks the shop's equipment, boost and conversion purchases through their buttons. Each test
 * sets bits or clicks on PlayerData and clicks a purchase button. It then reads back the balances
 * and levels, the button's cost text and tooltip, the slot's content panels and the save file.
 * Slot and the boost lookups search under a named slot transform, so the index or slot name
 * decides what is bought.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    private static EquipmentUpgradeButtonComponent Slot(int index) => Find<EquipmentUpgradeButtonComponent>(from: Find<Transform>("EquipmentSlot" + index));

    private static string CostText(PurchaseButton button) => Field<TextMeshProUGUI>(button, "costText").text;

    [Fact]
    public void EquipmentPurchaseSpendsTheCostAndRaisesTheLevel()
    {
        Start();
        var monitor = Slot(0);
        Assert.Equal("50", CostText(monitor.PurchaseButton));
        GameManager.PlayerData.SetBits(49f);
        // With 49 bits against a cost of 50, the click changes nothing.
        Click(monitor.PurchaseButton);
        Assert.Equal(1, GameManager.PlayerData.MonitorLevel);
        Assert.Equal(49f, GameManager.PlayerData.Bits);

        GameManager.PlayerData.SetBits(100f);
        Click(monitor.PurchaseButton);
        Assert.Equal(2, GameManager.PlayerData.MonitorLevel);
        Assert.Equal(50f, GameManager.PlayerData.Bits);
        // Paying 50 out of 100 leaves 50, and the next upgrade from level 2 costs 80.
        Assert.Equal("80", CostText(monitor.PurchaseButton));
        // The tooltip body opens with the current and next level, 2 > 3, then puts the slot's
        // description on the next line.
        Assert.Equal("2 > 3\n" + Field<string[]>(Find<ShopEquipment>(), "equipmentDescriptions")[0], monitor.Tooltip.TooltipContent.Body);
        Assert.Equal(2, ReadSave().monitorLevel);
    }

    [Theory]
    [InlineData(true, "DEMO MAX", "DemoMaxedContent")]
    [InlineData(false, "MAX", "MaxedContent")]
    public void EquipmentAtTheMaximumIsLocked(bool demo, string label, string content)
    {
        // A null config starts the demo; either way the maximum comes from the config that is
        // running, and the label and content panel follow it.
        Start(demo ? null : FullGameConfig());
        int max = GameManager.GameConfigEquipment.MaximumEquipmentLevel;
        var camera = Slot(5);
        GameManager.PlayerData.SetBits(1000000f);
        GameManager.PlayerData.SetCameraLevel(max - 1);
        Click(camera.PurchaseButton);
        Assert.Equal(max, GameManager.PlayerData.CameraLevel);
        // At the maximum the button stops taking clicks, the tooltip names the level and its
        // label, and the maxed panel replaces the normal one.
        Assert.False(camera.PurchaseButton.interactable);
        Assert.StartsWith($"Level {max} ({label})\n", camera.Tooltip.TooltipContent.Body);
        Assert.True(Find<Transform>(content, camera.transform.parent).gameObject.activeSelf);
        Assert.False(Find<Transform>("NormalContent", camera.transform.parent).gameObject.activeSelf);

        float bits = GameManager.PlayerData.Bits;
        // A further click neither raises the level nor spends bits.
        Click(camera.PurchaseButton);
        Assert.Equal(max, GameManager.PlayerData.CameraLevel);
        Assert.Equal(bits, GameManager.PlayerData.Bits);
    }

    [Fact]
    public void BoostRunsShowsItsCountdownAndCanBeBoughtAgainWhenItEnds()
    {
        Start();
        var config = GameManager.GameConfigBoost;
        var button = Find<BoostShopButtonComponent>(from: Find<Transform>("OverclockBoostSlot"));
        var icon = Find<Transform>("OverclockBoostIcon").gameObject;
        GameManager.PlayerData.SetBits(config.OverclockBoostCost + 5f);

        Click(button.PurchaseButton);
        Run(10f);
        // Only the 5 spare bits remain ten seconds into the boost.
        Assert.Equal(5f, GameManager.PlayerData.Bits);
        Assert.True(GameManager.PlayerData.IsBoostActive(BoostType.Overclock));
        Assert.True(icon.activeSelf);
        Assert.InRange(Find<Image>("RadialFill", icon.transform).fillAmount, 0.1f, 0.9f);
        Assert.EndsWith("seconds remaining", Find<Tooltip>(from: icon.transform).TooltipContent.Body);
        // While the boost runs, its slot shows the locked panel and cannot be bought again.
        Assert.True(Find<Transform>("LockedContent", button.transform.parent).gameObject.activeSelf);
        Assert.False(button.PurchaseButton.interactable);

        // Ten seconds have already passed, so running the full duration again ends the boost.
        Run(config.OverclockBoostDuration);
        Assert.False(GameManager.PlayerData.IsBoostActive(BoostType.Overclock));
        // An expired boost is also removed from the saved list.
        Assert.Empty(ReadSave().activeBoosts);
        Assert.False(icon.activeSelf);
        Assert.True(button.PurchaseButton.interactable);
        GameManager.PlayerData.SetBits(config.OverclockBoostCost);
        Click(button.PurchaseButton);
        Assert.True(GameManager.PlayerData.IsBoostActive(BoostType.Overclock));
    }

    [Fact]
    public void BoostWithTimeLeftResumesAtTheNextStart()
    {
        Start();
        GameManager.PlayerData.SetBits(100f);
        Click(Find<BoostShopButtonComponent>(from: Find<Transform>("ViewbotBoostSlot")).PurchaseButton);
        Run(5f);
        Quit();

        Start();
        var boost = GameManager.PlayerData.ActiveBoosts.Single();
        Assert.Equal(BoostType.Viewbot, boost.type);
        // Time played before quitting counts against the boost: at most the duration minus the
        // five seconds played is left, and at least one second.
        Assert.InRange(boost.remainingDuration, 1f, GameManager.GameConfigBoost.ViewbotBoostDuration - 5f);
        Assert.True(Find<Transform>("ViewbotBoostIcon").gameObject.activeSelf);
        Assert.False(Find<BoostShopButtonComponent>(from: Find<Transform>("ViewbotBoostSlot")).PurchaseButton.interactable);
        Run(GameManager.GameConfigBoost.ViewbotBoostDuration);
        Assert.Empty(GameManager.PlayerData.ActiveBoosts);
    }

    [Fact]
    public void ConversionMenuShowsCostsAndConvertsBothWays()
    {
        Start();
        Click(Find<SwordSlashStudio.UI.BetterButton>("ConversionButton"));
        var conversion = Find<ShopConversion>();
        // P0 renders 0.1 as a whole percentage in the current culture.
        Assert.Equal(0.1f.ToString("P0"), Field<TextMeshProUGUI>(conversion, "conversionEfficiencyText").text);
        Assert.Equal("10", Field<TextMeshProUGUI>(conversion, "bitsText").text);
        Assert.Equal("100", Field<TextMeshProUGUI>(conversion, "clicksText").text);

        var bitsToClicks = Field<PurchaseButton>(conversion, "bitsToClicksButton");
        var clicksToBits = Field<PurchaseButton>(conversion, "clicksToBitsButton");
        Click(bitsToClicks);
        // With no bits, the bits-to-clicks click does nothing.
        Assert.Equal(0, GameManager.PlayerData.Clicks);

        GameManager.PlayerData.SetBits(15f);
        Click(bitsToClicks);
        Assert.Equal(5f, GameManager.PlayerData.Bits);
        // 10 bits buy 10 clicks, 10% of the 100-click rate, leaving 5 of the 15 bits.
        Assert.Equal(10, GameManager.PlayerData.Clicks);

        Click(clicksToBits);
        Assert.Equal(10, GameManager.PlayerData.Clicks);
        GameManager.PlayerData.SetClicks(105);
        Click(clicksToBits);
        Assert.Equal(5, GameManager.PlayerData.Clicks);
        // 105 clicks pass the 100 needed: 100 are spent for 10% of 10 bits, so bits go from 5 to
        // 6.
        Assert.Equal(6f, GameManager.PlayerData.Bits, 3);
    }
}
