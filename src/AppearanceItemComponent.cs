using UnityEngine;
using LanvoNor.UI;

/// <summary>
/// Individual item within the APPEARANCE picker grid.
/// Displays an icon with a selection border and shows tooltip information on hover.
/// </summary>
public class AppearanceItemComponent : MonoBehaviour
{
    [Header("Variables")]
    [SerializeField]
    private Color selectedBorderColour;

    [SerializeField]
    private Color selectedLockedColour;

    [SerializeField]
    private Color defaultBorderColour;

    [Header("UI References")]
    [SerializeField]
    private UnityEngine.UI.Image icon;

    [SerializeField]
    private BetterButton button;

    [SerializeField]
    private UnityEngine.UI.Image borderImage;

    [SerializeField]
    private UnityEngine.UI.Image overlayImage;

    [SerializeField]
    private GameObject lockedOverlay;

    [SerializeField]
    private Tooltip tooltip;

    private bool isUnlocked = true;
    private string appearanceName;

    public BetterButton Button => button;

    public string AppearanceName => appearanceName;

    public bool IsUnlocked => isUnlocked;

    /// <summary>
    /// Configures this item with appearance data and unlock state.
    /// </summary>
    public void ConfigureAppearance(AppearanceItemData _appearanceItemData, bool isUnlocked = true)
    {
        if (_appearanceItemData == null)
        {
            Debug.LogWarning("AppearanceItemData is null.");
        }
        else
        {
            // Identity comes from Appearance.name. The tooltip shows ItemName, which can differ.
            appearanceName = _appearanceItemData.Appearance.name;
            this.isUnlocked = isUnlocked;

            icon.sprite = _appearanceItemData.Icon;

            // Tooltip shows name and empty description
            string tooltipTitle = _appearanceItemData.ItemName;
            tooltip.SetTooltipContent(tooltipTitle, "");

            // Show/hide overlay image for locked state
            lockedOverlay.SetActive(!isUnlocked);
        }
    }

    /// <summary>
    /// Configures this item as the "None" option.
    /// Sets the icon to the noneIcon, hides locked overlay, and sets standard tooltip.
    /// </summary>
    /// <param name="noneIcon">The icon sprite to display for the none option</param>
    public void ConfigureNoneAppearance(Sprite noneIcon)
    {
        appearanceName = "None";
        isUnlocked = true;

        icon.sprite = noneIcon;
        tooltip.SetTooltipContent("None", "");

        // Hide locked overlay for None option
        lockedOverlay.SetActive(false);
    }

    /// <summary>
    /// Configures the None option with type-specific tooltip.
    /// </summary>
    /// <param name="appearanceType">The type of appearance (Monitor, Keyboard, etc.)</param>
    /// <param name="noneIcon">The icon sprite to display for the none option</param>
    public void ConfigureNoneOption(AppearanceType appearanceType, Sprite noneIcon)
    {
        appearanceName = "None";
        isUnlocked = true;

        icon.sprite = noneIcon;
        tooltip.SetTooltipContent("None", $"Remove {appearanceType.ToString()}");

        // Hide locked overlay for none option
        lockedOverlay.SetActive(false);
    }

    public void SetSelected()
    {
        // A selected item that is still locked gets its own colour, so previewing a locked item
        // stays visible.
        borderImage.color = isUnlocked ? selectedBorderColour : selectedLockedColour;
    }

    public void SetDeselected()
    {
        borderImage.color = defaultBorderColour;
    }

    /// <summary>
    /// Refreshes the border colour if this item is currently selected.
    /// Called when an appearance gets unlocked while the item is already selected.
    /// </summary>
    public void RefreshBorderAfterUnlock()
    {
        // Only recolours while the button reports selected. A deselected item keeps its default
        // border.
        if (button.IsSelected)
        {
            borderImage.color = selectedBorderColour;
        }
    }

    public void ShowButton()
    {
        // This toggles the button's own GameObject, which need not be this component's object.
        button.gameObject.SetActive(true);
    }

    public void HideButton()
    {
        button.gameObject.SetActive(false);
    }
}
