/*
 * Keeps two maps of per-slot appearances keyed by (type, slot): an active map for what is shown,
 * including previews, and a saved map for what has been committed. SetActiveAppearance writes both
 * maps, while SetPreviewAppearance and SetActiveAppearanceNoSave write only the active one, and
 * the revert methods copy saved entries back into active. Listeners hear of changes through three
 * UnityAction fields, which fire after the maps are written, so handlers already see the new
 * values through the getters. The class also tracks which type and slot are being edited. It
 * neither fills nor reads the three public item-lookup dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AppearanceManager : MonoBehaviour
{
    /// <summary>
    /// Type and slot currently being edited; ApplyAppearance reads both to choose the key that a
    /// clicked item writes to.
    /// </summary>
    [SerializeField] private AppearanceType activeAppearanceType = AppearanceType.Accessory;
    [SerializeField] private PlayerData playerData;
    [SerializeField] private int activeSlotIndex = 0;
    
    // Preview dictionary
    private Dictionary<(AppearanceType, int), SavedAppearance> activeAppearanceDict = new Dictionary<(AppearanceType, int), SavedAppearance>();
    
    // Saved dictionary
    private Dictionary<(AppearanceType, int), SavedAppearance> savedAppearanceDict = new Dictionary<(AppearanceType, int), SavedAppearance>();
    
    /// <summary>
    /// Fired by SetActiveAppearanceType, and also by SetActiveAppearanceNoSave even when the type
    /// has not changed.
    /// </summary>
    public UnityAction<AppearanceType> OnUpdateActiveAppearanceType;
    /// <summary>
    /// Fired for full appearance changes, previews and reverts; colour-only changes use
    /// OnUpdateColors instead.
    /// </summary>
    public UnityAction<SavedAppearance> OnUpdateActiveAppearance;
    public UnityAction<AppearanceType, HSV[]> OnUpdateColors;
    
    /// <summary>
    /// True only while SetActiveAppearanceNoSave runs its two synchronous event calls, so a handler
    /// can tell such a change apart from a commit.
    /// </summary>
    private bool isApplyingNoSaveChanges = false;
    
    // Items
    public Dictionary<string, Appearance> appearanceDict;
    public Dictionary<AppearanceType, List<AppearanceItemData>> appearanceTypeDict;
    public Dictionary<string, AppearanceItemData> appearanceItemDataDict;
    
    public PlayerData PlayerData => playerData;
    public AppearanceType ActiveAppearanceType => activeAppearanceType;
    public int ActiveSlotIndex => activeSlotIndex;
    public bool IsApplyingNoSaveChanges => isApplyingNoSaveChanges;
    
    public void SetActiveAppearanceType(AppearanceType appearanceType, int slotIndex = 0)
    {
        // A change of slot alone still counts as a change and fires the event; only an identical
        // type and slot returns early.
        if (activeAppearanceType == appearanceType && activeSlotIndex == slotIndex)
        {
            return;
        }
        
        activeAppearanceType = appearanceType;
        activeSlotIndex = slotIndex;
        OnUpdateActiveAppearanceType?.Invoke(activeAppearanceType);
    }
    
    void Start()
    {
        // The fields already default to Accessory and 0, so this call returns early and fires
        // nothing unless the inspector set other values.
        SetActiveAppearanceType(AppearanceType.Accessory, 0);
    }
    
    // Set active appearance
    // This affects both active AND saved dictionaries
    public void SetActiveAppearance(SavedAppearance savedAppearance)
    {
        // Example key: (Accessory, 1). Each slot of a type therefore has its own entry in both
        // maps.
        AppearanceType type = savedAppearance.appearanceType;
        int slotIndex = savedAppearance.slotIndex;
        var key = (type, slotIndex);
        
        // Same appearance already active and saved: only the colors may have changed. A previewed
        // item being committed takes the full path below, so the saved map gets it.
        if (activeAppearanceDict.TryGetValue(key, out var currentActive) &&
            currentActive.appearanceName == savedAppearance.appearanceName &&
            currentActive.slotIndex == savedAppearance.slotIndex &&
            savedAppearanceDict.TryGetValue(key, out var currentSaved) &&
            currentSaved.appearanceName == savedAppearance.appearanceName)
        {
            // Name, slot and colours all match, so there is nothing to change and no event fires.
            if (AreColorsEqual(currentActive.layersHSV, savedAppearance.layersHSV))
            {
                return;
            }
            
            // Colour-only change: both maps take the new value and only OnUpdateColors fires, so
            // listeners recolour without rebuilding the appearance.
            activeAppearanceDict[key] = savedAppearance;
            savedAppearanceDict[key] = savedAppearance;
            OnUpdateColors?.Invoke(type, savedAppearance.layersHSV);
            return;
        }
        
        // Update active appearance
        if (activeAppearanceDict.ContainsKey(key))
        {
            activeAppearanceDict[key] = savedAppearance;
        }
        else
        {
            activeAppearanceDict.Add(key, savedAppearance);
        }
        
        // Also update saved dictionary
        if (savedAppearanceDict.ContainsKey(key))
        {
            savedAppearanceDict[key] = savedAppearance;
        }
        else
        {
            savedAppearanceDict.Add(key, savedAppearance);
        }
        
        // Fired once, after both maps are written.
        OnUpdateActiveAppearance?.Invoke(savedAppearance);
    }
    
    /// <summary>
    /// Writes only the active map, as a preview does, but fires both events with the NoSave flag
    /// raised, so listeners can show the change without treating it as committed.
    /// </summary>
    public void SetActiveAppearanceNoSave(SavedAppearance savedAppearance)
    {
        AppearanceType type = savedAppearance.appearanceType;
        int slotIndex = savedAppearance.slotIndex;
        var key = (type, slotIndex);
        
        // Update active appearance directly
        if (activeAppearanceDict.ContainsKey(key))
        {
            activeAppearanceDict[key] = savedAppearance;
        }
        else
        {
            activeAppearanceDict.Add(key, savedAppearance);
        }
        
        // Set flag to indicate this is NoSave
        isApplyingNoSaveChanges = true;
        
        // Trigger the event
        OnUpdateActiveAppearance?.Invoke(savedAppearance);
        // Sends the appearance's own type even if it differs from activeAppearanceType; the field
        // itself is left as it is.
        OnUpdateActiveAppearanceType?.Invoke(type);
        
        // Reset flag
        isApplyingNoSaveChanges = false;
    }
    
    /// <summary>
    /// Compares h, s and v with exact float equality. Two null arrays count as equal, one null does
    /// not, and different lengths differ, so an empty array and null are unequal.
    /// </summary>
    private bool AreColorsEqual(HSV[] colors1, HSV[] colors2)
    {
        if (colors1 == null && colors2 == null) return true;
        if (colors1 == null || colors2 == null) return false;
        if (colors1.Length != colors2.Length) return false;
        
        for (int i = 0; i < colors1.Length; i++)
        {
            if (colors1[i].h != colors2[i].h || 
                colors1[i].s != colors2[i].s || 
                colors1[i].v != colors2[i].v)
                return false;
        }
        return true;
    }
    
    // Set preview appearance
    // This affects ONLY active dictionary
    public void SetPreviewAppearance(SavedAppearance previewAppearance)
    {
        // The saved map keeps the committed entry, so RevertToSavedAppearance or RevertAllToSaved
        // can restore it later.
        AppearanceType type = previewAppearance.appearanceType;
        int slotIndex = previewAppearance.slotIndex;
        var key = (type, slotIndex);
        
        // Only update active dictionary
        if (activeAppearanceDict.ContainsKey(key))
        {
            // Update existing active entry
            activeAppearanceDict[key] = previewAppearance;
        }
        else
        {
            // Add new active entry
            activeAppearanceDict.Add(key, previewAppearance);
        }
        
        // DO NOT touch savedAppearanceDict
        
        // Trigger active update event only
        OnUpdateActiveAppearance?.Invoke(previewAppearance);
    }
    
    // Revert from preview to saved
    // This affects ONLY active dictionary
    public void RevertToSavedAppearance(AppearanceType type, int slotIndex = 0)
    {
        // Replaces any preview for this key with the saved entry. When nothing is saved, the
        // active entry stays as it is and only a warning is logged.
        var key = (type, slotIndex);
        
        if (savedAppearanceDict.ContainsKey(key))
        {
            // Copy from saved to active
            SavedAppearance savedAppearance = savedAppearanceDict[key];
            
            if (activeAppearanceDict.ContainsKey(key))
            {
                activeAppearanceDict[key] = savedAppearance;
            }
            else
            {
                activeAppearanceDict.Add(key, savedAppearance);
            }
            
            // Trigger event to update preview
            OnUpdateActiveAppearance?.Invoke(savedAppearance);
        }
        else
        {
            Debug.LogWarning($"No saved appearance found for type: {type} slot {slotIndex}");
        }
    }
    
    // Revert ALL active to saved
    public void RevertAllToSaved()
    {
        // Iterate through all saved appearances
        foreach (var kvp in savedAppearanceDict)
        {
            // Only keys in the saved map are visited, so previews in slots with no saved entry
            // stay in the active map.
            var key = kvp.Key;
            SavedAppearance savedAppearance = kvp.Value;
            
            if (activeAppearanceDict.TryGetValue(key, out SavedAppearance currentActive))
            {
                // Same name means the item is already the saved one; the active entry, colours
                // included, is kept.
                if (currentActive.appearanceName == savedAppearance.appearanceName)
                {
                    // Already matches, skip to preserve color state if identical
                    continue;
                }
                
                // Keep the colors currently shown in the preview
                savedAppearance.layersHSV = currentActive.layersHSV; 
            }
            
            // Force update
            if (activeAppearanceDict.ContainsKey(key))
            {
                // Different name: the saved item comes back but carries the colours currently
                // shown. SavedAppearance is a struct, so savedAppearance is a copy and the saved
                // map keeps its own colours.
                activeAppearanceDict[key] = savedAppearance;
            }
            else
            {
                activeAppearanceDict.Add(key, savedAppearance);
            }
            
            // Trigger event
            OnUpdateActiveAppearance?.Invoke(savedAppearance);
        }
        
        Debug.Log("Reverted all appearances to saved state (preserved colors)");
    }
    
    /// <summary>
    /// Returns null when the key has no active entry. The value is a struct copy, so assigning its
    /// fields does not change the map.
    /// </summary>
    public SavedAppearance? GetActiveAppearance(AppearanceType type, int slotIndex = 0)
    {
        var key = (type, slotIndex);
        if (activeAppearanceDict.ContainsKey(key))
        {
            return activeAppearanceDict[key];
        }
        return null;
    }
    
    public SavedAppearance? GetSavedAppearance(AppearanceType type, int slotIndex = 0)
    {
        var key = (type, slotIndex);
        if (savedAppearanceDict.ContainsKey(key))
        {
            return savedAppearanceDict[key];
        }
        return null;
    }
    
    /// <summary>
    /// Builds a new list on each call, in the dictionary's enumeration order.
    /// </summary>
    public List<SavedAppearance> GetAllSavedAppearances()
    {
        List<SavedAppearance> allSaved = new List<SavedAppearance>();
        foreach (var kvp in savedAppearanceDict)
        {
            allSaved.Add(kvp.Value);
        }
        return allSaved;
    }
    
    public List<SavedAppearance> GetAllActiveAppearances()
    {
        List<SavedAppearance> allActive = new List<SavedAppearance>();
        foreach (var kvp in activeAppearanceDict)
        {
            allActive.Add(kvp.Value);
        }
        return allActive;
    }
    
    /// <summary>
    /// Changes only the active entry, so the saved colours stay until a later SetActiveAppearance
    /// or UpdateColorsSilently. Does nothing if the key has no active entry.
    /// </summary>
    public void UpdateColors(AppearanceType type, HSV[] colors, int slotIndex = 0)
    {
        var key = (type, slotIndex);
        
        if (!activeAppearanceDict.TryGetValue(key, out var appearance))
        {
            return;
        }
        
        // Update the appearance colors
        appearance.layersHSV = colors;
        // Write-back is needed because appearance is a struct copy taken from the map.
        activeAppearanceDict[key] = appearance;
        
        // Trigger event to update visual
        OnUpdateColors?.Invoke(type, colors);
    }
    
    /// <summary>
    /// Writes the colours like UpdateColors but fires no event, so listeners are not notified.
    /// </summary>
    public void UpdateColorsSilently(AppearanceType type, HSV[] colors, int slotIndex = 0)
    {
        var key = (type, slotIndex);
        
        if (!activeAppearanceDict.TryGetValue(key, out var appearance))
        {
            return;
        }
        
        appearance.layersHSV = colors;
        activeAppearanceDict[key] = appearance;
        
        // Also update the saved dictionary without triggering events
        if (savedAppearanceDict.TryGetValue(key, out var saved))
        {
            // Only the colours are copied, so a preview in the active entry is not committed. No
            // entry is added when saved has none.
            saved.layersHSV = colors;
            // Write-back of the struct copy, as above.
            savedAppearanceDict[key] = saved;
        }
    }
    
    public void LogLoadedAppearances()
    {
        if (savedAppearanceDict.Count == 0)
        {
            Debug.Log("No appearances loaded");
            return;
        }
        
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.AppendLine("=== Loaded Appearances ===");
        
        // Groups saved entries by type to give one log line per type, for example two accessory
        // slots become one line listing "[0] name, [1] name".
        Dictionary<AppearanceType, List<SavedAppearance>> grouped = new Dictionary<AppearanceType, List<SavedAppearance>>();
        
        foreach (var kvp in savedAppearanceDict)
        {
            SavedAppearance saved = kvp.Value;
            if (!grouped.ContainsKey(saved.appearanceType))
            {
                grouped[saved.appearanceType] = new List<SavedAppearance>();
            }
            grouped[saved.appearanceType].Add(saved);
        }
        
        foreach (var kvp in grouped)
        {
            AppearanceType type = kvp.Key;
            List<SavedAppearance> appearances = kvp.Value;
            
            sb.Append($"{type}: ");
            
            for (int i = 0; i < appearances.Count; i++)
            {
                SavedAppearance app = appearances[i];
                sb.Append($"[{app.slotIndex}] {app.appearanceName}");
                // A comma goes between entries only, none after the last.
                if (i < appearances.Count - 1)
                {
                    sb.Append(", ");
                }
            }
            
            sb.AppendLine();
        }
        
        // Counts keys, so two slots of one type count as two.
        sb.AppendLine($"Total: {savedAppearanceDict.Count} appearances loaded");
        
        Debug.Log(sb.ToString());
    }
}
