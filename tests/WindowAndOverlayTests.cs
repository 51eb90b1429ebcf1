/*
 * Drives the running game through the GameTest harness to check the player window state, menu bar
 * auto-hide, tooltip content, sizing and placement, and pupil tracking. Each test calls Start,
 * then sets mouse, screen or component state and advances simulated time with Run before asserting
 * on scene objects it finds by name. The tooltip tests share one instantiated tooltip object, read
 * through the Shown and Text helpers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Win32Desktop;
using Xunit;

public class WindowAndOverlayTests : GameTest
{
    [Fact]
    public void ThePlayerWindowTurnsToGlassIsLayeredAndFillsTheScreen()
    {
        Start();
        // TransparentWindow's own settings: glass, layered (0x80000) and not click-through, opacity 1, 1920x1080 at 0,0.
        Assert.True(Desktop.GetWindowState(Desktop.ActiveWindow(), out var state));
        Assert.Equal((true, 0x00080000, 255, 0, 0, 1920, 1080), (state.Glass, state.ExStyle, state.Alpha, state.Left, state.Top, state.Right, state.Bottom));
    }

    [Fact]
    public void TheMenuBarHidesAfterTheMouseLeavesAndReturnsWithIt()
    {
        Start();
        var bar = Find<RectTransform>("MenuBar");
        var autoHide = bar.GetComponent<DeskMenuBarAutoHide>();
        // With the mouse at this point the bar stays up at -510 even after five seconds.
        Input.mousePosition = new Vector3(1600f, 200f);
        Run(5f);
        Assert.Equal(-510f, bar.anchoredPosition.y);

        // Leaving for 2.9 seconds still shows the bar, and 3.4 seconds in total puts it at -575,
        // so hiding begins after a delay of between 2.9 and 3.4 seconds.
        Input.mousePosition = new Vector3(300f, 300f);
        Run(2.9f);
        Assert.Equal(-510f, bar.anchoredPosition.y);
        Run(0.5f);
        Assert.Equal(-575f, bar.anchoredPosition.y, 3);

        Input.mousePosition = new Vector3(1600f, 200f);
        Run(0.5f);
        Assert.Equal(-510f, bar.anchoredPosition.y, 3);

        Input.mousePosition = new Vector3(300f, 300f);
        // A pointer resting over the bar holds it up however far the mouse is.
        autoHide.OnPointerEnter(new PointerEventData(null));
        Run(5f);
        Assert.Equal(-510f, bar.anchoredPosition.y, 3);

        autoHide.OnPointerExit(new PointerEventData(null));
        // With auto-hide turned off, the bar stays at -510 even after the pointer has left.
        autoHide.SetAutoHideEnabled(false);
        Run(5f);
        Assert.Equal(-510f, bar.anchoredPosition.y, 3);
    }

    /// <summary>
    /// Every tooltip is shown through this one clone, so tests read its active state rather than
    /// each Tooltip's.
    /// </summary>
    private static TooltipObject Shown => Find<TooltipObject>("TooltipObject(Clone)");

    /// <summary>
    /// Looks the named text child up under the shown clone only.
    /// </summary>
    private static string Text(string name) => Find<TextMeshProUGUI>(name, Shown.transform).text;

    private static void Offset(Tooltip tooltip, Vector2 offset)
    {
        var content = tooltip.TooltipContent;
        content.scaledOffset = offset;
        // Writes the changed content back into the private field so the next pointer enter uses
        // the new offset.
        Scene.Set(tooltip, "tooltipContent", content);
    }

    [Fact]
    public void TooltipsShowTheirContentUpdateAndHide()
    {
        Start();
        var monitor = Find<Tooltip>(from: Find<Transform>("EquipmentSlot0"));
        Assert.False(Shown.gameObject.activeSelf);
        monitor.OnPointerEnter(new PointerEventData(null));
        Assert.True(Shown.gameObject.activeSelf);
        Assert.Equal("Monitor", Text("Title"));
        // The body's first line holds the monitor's step, and more text follows the line break.
        Assert.StartsWith("1 > 2\n", Text("Body"));
        monitor.OnPointerExit(new PointerEventData(null));
        Assert.False(Shown.gameObject.activeSelf);

        GameManager.PlayerData.SetBits(100f);
        // 100 bits is enough for the purchase, and one frame lets the boost icon appear.
        Click(Find<BoostShopButtonComponent>(from: Find<Transform>("AgentBoostSlot")).PurchaseButton);
        Run(Frame);
        var boost = Find<Tooltip>(from: Find<Transform>("AgentBoostIcon"));
        boost.OnPointerEnter(new PointerEventData(null));
        string before = Text("Body");
        Run(1f);
        Assert.EndsWith("seconds remaining", Text("Body"));
        // After one second the body has changed and still ends in the countdown, so the tooltip
        // refreshes while shown.
        Assert.NotEqual(before, Text("Body"));

        // After 60 more seconds the tooltip is hidden even though the pointer never left.
        Run(60f);
        Assert.False(Shown.gameObject.activeSelf);
    }

    [Fact]
    public void LongTextWidensTheTooltipAndTheWindowScaleSizesIt()
    {
        Start();
        var monitor = Find<Tooltip>(from: Find<Transform>("EquipmentSlot0"));
        monitor.OnPointerEnter(new PointerEventData(null));
        float width = ((RectTransform)Shown.transform).sizeDelta.x;
        // Short text gives the base width of 500 × 0.35 = 175.
        Assert.Equal(500f * 0.35f, width, 3);

        monitor.SetTooltipContent("Monitor", new string('a', 290));
        monitor.OnPointerEnter(new PointerEventData(null));
        // 290 characters widen it by Lerp(1.3, 2, 0.485) ≈ 1.64, so about 287.
        Assert.Equal(500f * 0.35f * Mathf.Lerp(1.3f, 2f, 97f / 200f), ((RectTransform)Shown.transform).sizeDelta.x, 2);

        Screen.height = 540;
        Run(Frame);
        monitor.SetTooltipContent("Monitor", "1 > 2");
        monitor.OnPointerEnter(new PointerEventData(null));
        // At 540 rows the short text gives 175 × 0.6 = 105.
        Assert.Equal(500f * 0.35f * 0.6f, ((RectTransform)Shown.transform).sizeDelta.x, 3);
    }

    [Theory]
    [InlineData(1800f, 150f, 690f)]
    [InlineData(1860f, 0f, 807f)]
    [InlineData(1600f, 100f, 740f)]
    public void TooltipsFlipOrClampAtTheContentEdges(float x, float offset, float expectedX)
    {
        Start();
        var monitor = Find<Tooltip>(from: Find<Transform>("EquipmentSlot0"));
        // An empty body keeps the width fixed, so only position and offset set where the tooltip
        // lands.
        monitor.SetTooltipContent("Monitor", "");
        monitor.transform.position = new Vector3(x, 200f);
        Offset(monitor, new Vector2(offset, 0f));
        monitor.OnPointerEnter(new PointerEventData(null));
        Run(Frame);
        // The cases check that the tooltip flips or clamps at the content edges; y is -340 in
        // every case.
        Assert.Equal(new Vector2(expectedX, -340f), ((RectTransform)Shown.transform).anchoredPosition);
    }

    [Fact]
    public void PupilsFollowASlowMouseWithinTheirReachAndSettleOnIt()
    {
        Start();
        var pupils = Find<Transform>("PupilsBone");
        Input.mousePosition = new Vector3(1900f, 540f);
        Run(0.5f);
        // The mouse at the far right moves the pupils only 0.2, the limit of their reach.
        Assert.Equal(0.2f, pupils.localPosition.x, 4);
        Assert.Equal(0f, pupils.localPosition.y, 4);

        var rested = pupils.localPosition;
        Input.mousePosition = new Vector3(960f, 1000f);
        Run(Frame);
        // On the first frame after the mouse moves, the pupils have not moved yet.
        Assert.Equal(rested, pupils.localPosition);
        Run(0.5f);
        Assert.Equal(0f, pupils.localPosition.x, 4);
        Assert.Equal(0.2f, pupils.localPosition.y, 4);

        // A mouse resting within reach: the pupils settle on it.
        Input.mousePosition = new Vector3(960f + 0.1f * 108f, 540f);
        Run(0.5f);
        Assert.Equal(0.1f, pupils.localPosition.x, 4);
        Run(Frame);
        Assert.Equal(0.1f, pupils.localPosition.x, 4);
    }

    [Fact]
    public void SwitchingOffAnEarlierTooltipLeavesTheShownOneUp()
    {
        Start();
        var monitor = Find<Tooltip>(from: Find<Transform>("EquipmentSlot0"));
        monitor.OnPointerEnter(new PointerEventData(null));
        monitor.OnPointerExit(new PointerEventData(null));
        Find<Tooltip>(from: Find<Transform>("EquipmentSlot1")).OnPointerEnter(new PointerEventData(null));
        monitor.gameObject.SetActive(false);
        // Disabling the monitor, whose tooltip is no longer shown, must not hide slot 1's tooltip.
        Assert.True(Shown.gameObject.activeSelf);
    }
}
