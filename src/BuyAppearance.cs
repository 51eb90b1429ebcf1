using PrimeTween;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the purchase or demo panel for locked items, spends bits, then unlocks and equips the item
/// and any linked item.
/// </summary>
[System.Serializable]
public class BuyAppearance
{
    private AppearanceManager appearanceManager;
    private AppearanceItemComponent[] appearanceItemComponents;

    [SerializeField] private GameObject customiseUI;
    [SerializeField] private GameObject purchaseUI;
    [SerializeField] private GameObject demoUI;
    [SerializeField] private TextMeshProUGUI itemText;
    [SerializeField] private PurchaseButton purchaseButton;

    private AppearanceItemData currentPurchaseItem;

    // Demo mode flag
    public bool IsDemo => GameManager.IsDemoVersion;

    // Initialisation method to be called by CustomiseAppearance
    public void Initialise(AppearanceManager _appearanceManager)
    {
        appearanceManager = _appearanceManager;

        // Subscribe to purchase button click event
        purchaseButton.onClick.AddListener(OnPurchaseButtonClicked);
    }

    // Set the appearance item components (called after cached by CacheAppearances)
    public void SetAppearanceItemComponents(AppearanceItemComponent[] components)
    {
        appearanceItemComponents = components;
        BindAppearanceItemButtons();
    }

    // Bind callbacks to appearance item buttons
    private void BindAppearanceItemButtons()
    {
        if (appearanceItemComponents == null)
        {
            return;
        }

        // Bind each appearance item button to check unlock state and show purchase UI
        foreach (AppearanceItemComponent itemComponent in appearanceItemComponents)
        {
            if (itemComponent != null && itemComponent.Button != null)
            {
                // The C# foreach variable is fresh on each pass, so each button's callback
                // captures its own component.
                itemComponent.Button.BindOnSelect(() => CheckShowPurchaseUI(itemComponent));
            }
        }
    }

    // Check if item is locked and show purchase UI
    private void CheckShowPurchaseUI(AppearanceItemComponent itemComponent)
    {
        if (itemComponent == null)
        {
            return;
        }

        // Selecting an owned item closes any open panel and returns to the customise UI.
        if (itemComponent.IsUnlocked)
        {
            HideAllUIs();
            return;
        }

        string appearanceName = itemComponent.AppearanceName;
        if (!string.IsNullOrEmpty(appearanceName))
        {
            // The name is resolved only within the active type tab. If it isn't found, no panel
            // opens.
            AppearanceItemData appearanceData = GetAppearanceItemData(appearanceName);
            if (appearanceData != null)
            {
                // Check if item is demo-locked
                if (IsDemo && appearanceData.IsDemoLocked)
                {
                    ShowDemoUI(appearanceData);
                }
                else
                {
                    ShowPurchaseUI(appearanceData);
                }
            }
        }
    }

    // Get AppearanceItemData from name
    private AppearanceItemData GetAppearanceItemData(string appearanceName)
    {
        // Get current active appearance type
        AppearanceType appearanceType = appearanceManager.ActiveAppearanceType;
        string appearanceKey = $"{appearanceType}.{appearanceName}";

        if (appearanceManager.appearanceItemDataDict.ContainsKey(appearanceKey))
        {
            return appearanceManager.appearanceItemDataDict[appearanceKey];
        }

        return null;
    }

    // Show the purchase UI for an item
    private void ShowPurchaseUI(AppearanceItemData appearanceData)
    {
        // Store current item being purchased
        currentPurchaseItem = appearanceData;

        // Hide customise UI, show purchase UI
        customiseUI.SetActive(false);
        purchaseUI.SetActive(true);
        demoUI.SetActive(false);

        // Update UI text
        string itemName = appearanceData.HasLinkedAppearance && !string.IsNullOrEmpty(appearanceData.LinkedName)
        ? appearanceData.LinkedName
        : appearanceData.ItemName;

        // The prompt reads as a question, e.g. ItemName "Cap" gives "Cap?". Items with a linked
        // appearance show LinkedName instead.
        itemText.text = itemName + "?";

        // Update purchase button cost
        purchaseButton.SetCost(appearanceData.Cost);

        Debug.Log($"Showing purchase UI for {itemName} - Cost: {appearanceData.Cost}");
    }

    // Show the demo mode UI for an item
    private void ShowDemoUI(AppearanceItemData appearanceData)
    {
        // Show demo UI
        customiseUI.SetActive(false);
        purchaseUI.SetActive(false);
        demoUI.SetActive(true);

        // Update UI text
        string itemName = appearanceData.HasLinkedAppearance && !string.IsNullOrEmpty(appearanceData.LinkedName)
            ? appearanceData.LinkedName
            : appearanceData.ItemName;

        Debug.Log($"Showing demo UI for {itemName} (demo locked)");
    }

    // Hide the purchase UI
    private void HidePurchaseUI()
    {
        purchaseUI.SetActive(false);
        customiseUI.SetActive(true);
        currentPurchaseItem = null;
    }

    // Hide all UIs including demo UI
    private void HideAllUIs()
    {
        purchaseUI.SetActive(false);
        demoUI.SetActive(false);
        customiseUI.SetActive(true);
        currentPurchaseItem = null;
    }

    // Handle purchase button click
    private void OnPurchaseButtonClicked()
    {
        Debug.Log("Purchase button clicked!");

        // Only ShowPurchaseUI sets this, and the hide methods clear it.
        if (currentPurchaseItem == null)
        {
            Debug.LogWarning("No purchase item selected - currentPurchaseItem is null.");
            return;
        }

        if (currentPurchaseItem.Appearance.name == null)
        {
            Debug.LogError("Current purchase item has null Appearance!");
            return;
        }

        Debug.Log("Current purchase item: " + currentPurchaseItem.ItemName);
        Debug.Log($"Cost: {currentPurchaseItem.Cost} bits");
        Debug.Log($"Current bits: {Currency.Bits}");

        // Check if player has enough bits
        if (Currency.SpendBits(currentPurchaseItem.Cost))
        {
            // Bits are deducted once, for the main item only. The checks and unlocks below run
            // after the spend.
            Debug.Log($"Successfully spent {currentPurchaseItem.Cost} bits. Remaining: {Currency.Bits}");

            // Check if appearance manager is valid
            if (appearanceManager == null)
            {
                Debug.LogError("appearanceManager is null!");
                return;
            }

            if (appearanceManager.PlayerData == null)
            {
                Debug.LogError("appearanceManager.PlayerData is null!");
                return;
            }

            // Purchase the item
            UnlockAppearance(currentPurchaseItem);

            // If this item has a linked appearance, also unlock it
            if (currentPurchaseItem.HasLinkedAppearance && currentPurchaseItem.LinkedAppearanceItemData != null)
            {
                // The linked item is unlocked at no extra cost.
                UnlockAppearance(currentPurchaseItem.LinkedAppearanceItemData);
            }

            // Update the appearance item component to reflect unlocked state
            UpdateAppearanceItemComponent(currentPurchaseItem);
            if (currentPurchaseItem.HasLinkedAppearance && currentPurchaseItem.LinkedAppearanceItemData != null)
            {
                UpdateAppearanceItemComponent(currentPurchaseItem.LinkedAppearanceItemData);
            }

            // Now select and apply the appearance (triggers save)
            SetAsActiveAppearanceAndSave(currentPurchaseItem);

            // If this item has a linked appearance, also select and apply the linked appearance
            if (currentPurchaseItem.HasLinkedAppearance && currentPurchaseItem.LinkedAppearanceItemData != null)
            {
                SetAsActiveAppearanceAndSave(currentPurchaseItem.LinkedAppearanceItemData);
            }

            // The name is read first because HideAllUIs clears currentPurchaseItem.
            string itemName = currentPurchaseItem.ItemName;
            HideAllUIs();
            Debug.Log($"Successfully purchased {itemName}!");
        }
        else
        {
            string itemName = currentPurchaseItem?.ItemName ?? "Unknown Item";
            int itemCost = currentPurchaseItem?.Cost ?? 0;
            Debug.LogWarning($"Failed to purchase {itemName}. Not enough bits (need {itemCost}, have {Currency.Bits})");
        }
    }

    // Unlock that this player owns that appearance
    private void UnlockAppearance(AppearanceItemData appearanceData)
    {
        // Ownership is recorded by type and asset name, the same parts as the cache key.
        appearanceManager.PlayerData.AddUnlockedAppearance(appearanceData.AppearanceType, appearanceData.Appearance.name);
        Debug.Log($"Unlocked appearance: {appearanceData.ItemName}");
    }

    // Set the purchased appearance as the active appearance
    private void SetAsActiveAppearanceAndSave(AppearanceItemData appearanceData)
    {
        // Get the appropriate slot index (Accessory uses ActiveSlotIndex, others use 0)
        int slotIndex = appearanceData.AppearanceType == AppearanceType.Accessory ? appearanceManager.ActiveSlotIndex : 0;

        // Revert to last saved appearance if there's a preview active
        SavedAppearance? savedAppearance = appearanceManager.GetSavedAppearance(appearanceData.AppearanceType, slotIndex);
        // Accessory items use the manager's ActiveSlotIndex and every other type uses slot 0. Both
        // lookups below use that slot.
        SavedAppearance? activeAppearance = appearanceManager.GetActiveAppearance(appearanceData.AppearanceType, slotIndex);
        
        // A differing name means a preview is showing. Reverting first makes the colours below
        // come from the saved item, not the preview.
        if (activeAppearance != null && savedAppearance != null && activeAppearance.Value.appearanceName != savedAppearance.Value.appearanceName)
        {
            appearanceManager.RevertToSavedAppearance(appearanceData.AppearanceType, slotIndex);
        }
        
        // Get current colours - preserve them if in the same category, otherwise use defaults
        SavedAppearance? activeAppearanceForColours = appearanceManager.GetActiveAppearance(appearanceData.AppearanceType, slotIndex);
        // Colours carry over by position among colourable layers. If the saved item has 2 HSVs and
        // the new one has 3 colourable layers, the first two are reused and the third takes its
        // default. Fixed-colour layers get no entry.
        HSV[] existingHSV = activeAppearanceForColours?.layersHSV;
        
        // Set the appearance as active
        System.Collections.Generic.List<HSV> updatedHSV = new System.Collections.Generic.List<HSV>();
        int colorIndex = 0;
        foreach (AppearanceLayer layer in appearanceData.Appearance.layers)
        {
            if (layer.canChangeColor)
            {
                if (existingHSV != null && colorIndex < existingHSV.Length)
                {
                    updatedHSV.Add(existingHSV[colorIndex]);
                }
                else
                {
                    updatedHSV.Add(layer.defaultHSV);
                }
                colorIndex++;
            }
        }
        SavedAppearance savedAppearanceToSet = new SavedAppearance
        {
            appearanceName = appearanceData.Appearance.name,
            appearanceType = appearanceData.AppearanceType,
            slotIndex = slotIndex,
            layersHSV = updatedHSV.ToArray()
        };
        
        // PlayerData is updated directly as well as through the manager.
        appearanceManager.SetActiveAppearance(savedAppearanceToSet);
        appearanceManager.PlayerData.UpdateActiveAppearance(savedAppearanceToSet);

        RefreshAppearanceButtonBorder(appearanceData.Appearance.name);
    }

    // Refresh border for newly unlocked appearance button
    private void RefreshAppearanceButtonBorder(string appearanceName)
    {
        if (appearanceItemComponents == null)
        {
            return;
        }

        foreach (AppearanceItemComponent component in appearanceItemComponents)
        {
            if (component != null && component.AppearanceName == appearanceName)
            {
                component.RefreshBorderAfterUnlock();
                // Only the first component with a matching asset name is refreshed.
                break;
            }
        }
    }

    // Update the appearance item component to reflect unlocked state
    private void UpdateAppearanceItemComponent(AppearanceItemData appearanceData)
    {
        if (appearanceItemComponents == null)
        {
            return;
        }

        // Find and update the appearance item component
        foreach (AppearanceItemComponent itemComponent in appearanceItemComponents)
        {
            // Matching is by asset name alone, not by type.
            if (itemComponent != null && itemComponent.AppearanceName == appearanceData.Appearance.name)
            {
                // Pass isUnlocked = true to skip PlayerData check
                itemComponent.ConfigureAppearance(appearanceData, isUnlocked: true);
                break;
            }
        }
    }
}
