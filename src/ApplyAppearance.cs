/*
 * Turns clicks on appearance item buttons into AppearanceManager changes for the type and slot the
 * manager currently has active. A click on "None" commits an empty appearance, an unlocked item is
 * committed to both maps, and a locked item is only previewed in the active map. Closing the bound
 * menu reverts previews, through SaveAppearance when one has been set and otherwise through
 * RevertAllToSaved. Initialise must run before any click, since the click paths use
 * appearanceManager without a null check.
 */
using System;
using UnityEngine;

[Serializable]
public class ApplyAppearance
{
    private AppearanceManager appearanceManager;
    private AppearanceItemComponent[] appearanceItemComponents;
    private UIMenu appearanceMenu;
    
    private SaveAppearance saveAppearance;
    
    public void Initialise(AppearanceManager _appearanceManager)
    {
        appearanceManager = _appearanceManager;
    }
    
    public void SetSaveAppearance(SaveAppearance _saveAppearance)
    {
        saveAppearance = _saveAppearance;
    }
    
    public void SetAppearanceMenu(UIMenu menu)
    {
        appearanceMenu = menu;
        // From here on, closing this menu calls RevertToSavedAppearances.
        appearanceMenu.BindOnMenuClosed(RevertToSavedAppearances);
    }
    
    public void SetAppearanceItemComponents(AppearanceItemComponent[] components)
    {
        appearanceItemComponents = components;
        // Buttons are bound as soon as the array is set; null components and components without a
        // Button are skipped.
        BindAppearanceItemButtons();
    }
    
    private void BindAppearanceItemButtons()
    {
        if (appearanceItemComponents == null) return;
        
        foreach (AppearanceItemComponent itemComponent in appearanceItemComponents)
        {
            if (itemComponent != null && itemComponent.Button != null)
            {
                // Since C# 5 the foreach variable is a fresh variable on each iteration, so each
                // button's lambda passes its own component.
                itemComponent.Button.BindOnSelect(() => OnAppearanceItemClicked(itemComponent));
            }
        }
    }
    
    private void OnAppearanceItemClicked(AppearanceItemComponent itemComponent)
    {
        if (itemComponent == null)
        {
            Debug.LogWarning("Appearance item component is null.");
            return;
        }

        string appearanceName = itemComponent.AppearanceName;
        if (string.IsNullOrEmpty(appearanceName))
        {
            Debug.LogWarning("Appearance name is null or empty.");
            return;
        }

        // Check if this is the "None" appearance first
        if (appearanceName == "None")
        {
            // "None" is checked before the unlock state, so it is committed even if its component
            // reports locked.
            ApplyNoneAppearance();
        }
        else if (itemComponent.IsUnlocked)
        {
            ApplyAppearancePermanently(appearanceName);
        }
        else
        {
            ApplyAppearanceAsPreview(appearanceName);
        }
    }

    private void ApplyNoneAppearance()
    {
        AppearanceType activeType = appearanceManager.ActiveAppearanceType;
        int slotIndex = appearanceManager.ActiveSlotIndex;
        
        Debug.Log($"Applying None for {activeType} slot {slotIndex}");

        // An empty array rather than null, so a repeated "None" click matches in AreColorsEqual
        // and SetActiveAppearance fires nothing.
        SavedAppearance noneAppearance = new SavedAppearance
        {
            appearanceType = activeType,
            appearanceName = "None",
            slotIndex = slotIndex,
            layersHSV = new HSV[0]
        };
        
        appearanceManager.SetActiveAppearance(noneAppearance);
    }
    
    private void ApplyAppearancePermanently(string appearanceName)
    {
        AppearanceType activeType = appearanceManager.ActiveAppearanceType;
        int slotIndex = appearanceManager.ActiveSlotIndex;
        // Catalogue key is the type and name joined by a dot, for example Accessory and Cap give
        // "Accessory.Cap".
        string key = $"{activeType}.{appearanceName}";

        if (appearanceManager.appearanceItemDataDict != null && 
            appearanceManager.appearanceItemDataDict.TryGetValue(key, out AppearanceItemData appearanceData))
        {
            // Colours carry over from what the slot currently shows, with layer defaults filling
            // entries that are all zero.
            HSV[] layersHSV = GetColorsForAppearance(activeType, appearanceData);

            SavedAppearance savedAppearance = new SavedAppearance
            {
                appearanceName = appearanceName,
                appearanceType = activeType,
                slotIndex = slotIndex,
                layersHSV = layersHSV
            };
            
            appearanceManager.SetActiveAppearance(savedAppearance);
        }
        else
        {
            // Fallback for reset/defaults when not found in Items list
            SavedAppearance? currentActive = appearanceManager.GetActiveAppearance(activeType, slotIndex);
            // Item not in the catalogue: the entry keeps the slot's current colours, or null if
            // the slot has no active entry.
            HSV[] fallbackHSV = currentActive.HasValue ? currentActive.Value.layersHSV : null;

            SavedAppearance savedAppearance = new SavedAppearance
            {
                appearanceName = appearanceName,
                appearanceType = activeType,
                slotIndex = slotIndex,
                layersHSV = fallbackHSV
            };

            appearanceManager.SetActiveAppearance(savedAppearance);
        }
    }
    
    private void ApplyAppearanceAsPreview(string appearanceName)
    {
        AppearanceType activeType = appearanceManager.ActiveAppearanceType;
        int slotIndex = appearanceManager.ActiveSlotIndex;
        string key = $"{activeType}.{appearanceName}";

        if (appearanceManager.appearanceItemDataDict != null && 
            appearanceManager.appearanceItemDataDict.TryGetValue(key, out AppearanceItemData appearanceData))
        {
            HSV[] layersHSV = GetColorsForAppearance(activeType, appearanceData);

            SavedAppearance previewAppearance = new SavedAppearance
            {
                appearanceName = appearanceName,
                appearanceType = activeType,
                slotIndex = slotIndex,
                layersHSV = layersHSV
            };
            
            Debug.Log($"Previewing appearance: {appearanceName} (Type: {activeType})");
            // Preview only; the saved entry stays, so closing the menu can revert to it.
            appearanceManager.SetPreviewAppearance(previewAppearance);
        }
        else
        {
            SavedAppearance? currentActive = appearanceManager.GetActiveAppearance(activeType, slotIndex);
            HSV[] fallbackHSV = currentActive.HasValue ? currentActive.Value.layersHSV : null;

            SavedAppearance previewAppearance = new SavedAppearance
            {
                appearanceName = appearanceName,
                appearanceType = activeType,
                slotIndex = slotIndex,
                layersHSV = fallbackHSV
            };

            Debug.Log($"Previewing appearance: {appearanceName} (Type: {activeType})");
            appearanceManager.SetPreviewAppearance(previewAppearance);
        }
    }
    
    private void RevertToSavedAppearances()
    {
        Debug.Log("Menu closed - reverting and batch saving all appearances");
        
        if (saveAppearance != null)
        {
             // When SaveAppearance is set it handles the revert; RevertAllToSaved is used only
             // when it is not.
             saveAppearance.RevertAndBatchSave();
        }
        else
        {
             appearanceManager.RevertAllToSaved();
        }
    }
    
    /// <summary>
    /// Builds one colour per colourable layer, in layer order. It starts from the slot's current
    /// colours by position and then replaces each entry whose h, s and v are all zero with that
    /// layer's defaultHSV. Example: for layers [colourable, fixed, colourable] with current colours
    /// [A, (0,0,0)], the count is 2 and the result is [A, default of the third layer]. A stored
    /// (0,0,0) is therefore treated as unset.
    /// </summary>
    private HSV[] GetColorsForAppearance(AppearanceType activeType, AppearanceItemData appearanceData)
    {
        if (appearanceData == null)
        {
            return null;
        }

        AppearanceLayer[] layers = appearanceData.Appearance.layers;
        int colorableCount = 0;
        for (int i = 0; i < layers.Length; i++)
        {
            if (layers[i].canChangeColor)
            {
                colorableCount++;
            }
        }

        // No colourable layers gives an empty array rather than null, so it matches other empty
        // entries in AreColorsEqual.
        if (colorableCount == 0)
        {
            return new HSV[0];
        }

        int slotIndex = appearanceManager.ActiveSlotIndex;
        SavedAppearance? currentActive = appearanceManager.GetActiveAppearance(activeType, slotIndex);
        
        HSV[] sourceColors = currentActive.HasValue ? currentActive.Value.layersHSV : null;
        HSV[] colors = new HSV[colorableCount];
        
        if (sourceColors != null)
        {
            // Copies by position only, so colours from a previous item land on this item's
            // colourable layers in order, and extra source colours are dropped.
            int copyLen = Mathf.Min(sourceColors.Length, colorableCount);
            for (int i = 0; i < copyLen; i++)
            {
                colors[i] = sourceColors[i];
            }
        }

        int idx = 0;
        for (int i = 0; i < layers.Length; i++)
        {
            if (layers[i].canChangeColor)
            {
                // Check for unset color (0,0,0)
                if (colors[idx].h == 0 && colors[idx].s == 0 && colors[idx].v == 0)
                {
                    colors[idx] = layers[i].defaultHSV;
                }
                idx++;
            }
        }

        return colors;
    }
}
