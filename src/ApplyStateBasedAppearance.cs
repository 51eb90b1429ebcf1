using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows temporary mood-driven swaps of equipped items without saving them. The base entries
/// restore a slot when the mood has no override.
/// </summary>
[System.Serializable]
public class ApplyStateBasedAppearance
{
    private AppearanceManager appearanceManager;
    private PlayerData playerData;
    private SetAppearanceSprites setAppearanceSprites;

    // Base appearances stored from player's equipped state
    private Dictionary<(AppearanceType type, int slot), SavedAppearance> baseAppearanceDict = new Dictionary<(AppearanceType, int), SavedAppearance>();

    // Current overrides applied (to detect when we need to revert)
    private Dictionary<(AppearanceType type, int slot), SavedAppearance> currentOverrideDict = new Dictionary<(AppearanceType, int), SavedAppearance>();

    // Current mood being applied
    private Mood currentMood;

    // Initialisation method called by CustomiseAppearance
    public void Initialise(AppearanceManager _appearanceManager, PlayerData _playerData, SetAppearanceSprites _setAppearanceSprites)
    {
        appearanceManager = _appearanceManager;
        playerData = _playerData;
        setAppearanceSprites = _setAppearanceSprites;

        // The base entries are a snapshot taken now and again by RefreshBaseAppearances whenever
        // PlayerData changes.
        StoreBaseAppearances();
        playerData.OnUpdateData += RefreshBaseAppearances;
    }

    // Cleanup method called by CustomiseAppearance
    public void Cleanup()
    {
        playerData.OnUpdateData -= RefreshBaseAppearances;
    }

    // Store base appearances from player's currently equipped appearances
    private void StoreBaseAppearances()
    {
        if (playerData == null || playerData.ActiveAppearance == null)
        {
            return;
        }

        baseAppearanceDict.Clear();

        foreach (SavedAppearance savedAppearance in playerData.ActiveAppearance)
        {
            (AppearanceType type, int slot) = (savedAppearance.appearanceType, savedAppearance.slotIndex);
            // The indexer overwrites, so a duplicate (type, slot) in ActiveAppearance keeps the
            // last entry.
            baseAppearanceDict[(type, slot)] = savedAppearance;
        }
    }

    // Called by CustomiseAppearance to change mood
    public void SetMood(Mood mood)
    {
        // Repeating the current mood does nothing. currentMood starts at its default value, so a
        // first call with that value applies nothing.
        if (currentMood == mood)
        {
            return;
        }

        currentMood = mood;

        ApplyMoodBasedAppearances(mood);
    }

    // Apply mood-based appearance overrides
    private void ApplyMoodBasedAppearances(Mood mood)
    {
        if (playerData == null ||playerData.ActiveAppearance == null)
        {
            return;
        }

        if (appearanceManager == null || appearanceManager.appearanceItemDataDict == null)
        {
            return;
        }

        // Walks the live equipped list, not the base snapshot, so overrides follow what is
        // equipped now.
        foreach (SavedAppearance savedAppearance in playerData.ActiveAppearance)
        {
            (AppearanceType type, int slot) key = (savedAppearance.appearanceType, savedAppearance.slotIndex);

            // Build appearance key using AppearanceItemData format
            string appearanceKey = $"{savedAppearance.appearanceType}.{savedAppearance.appearanceName}";

            // Check if this appearance has any state overrides for the current mood
            if (appearanceManager.appearanceItemDataDict.TryGetValue(appearanceKey, out AppearanceItemData itemData))
            {
                // Items missing from the cache or without overrides are skipped and keep whatever
                // is displayed.
                if (!itemData.HasStateOverrides || itemData.StateOverrides == null || itemData.StateOverrides.Length == 0)
                {
                    continue;
                }

                // Check if any override matches current mood
                AppearanceStateOverride? matchingOverride = FindMoodOverride(itemData.StateOverrides, mood);

                // With no override for this mood, the slot is respawned from its base entry even
                // if no override was shown before.
                if (matchingOverride != null)
                {
                    // Apply the override
                    ApplyOverride(savedAppearance, matchingOverride.Value, key);
                }
                else
                {
                    // No override for this mood - revert to base appearance
                    RevertToBase(savedAppearance, key);
                }
            }
        }
    }

    // Find an appearance state override that matches the given mood
    private AppearanceStateOverride? FindMoodOverride(AppearanceStateOverride[] overrides, Mood mood)
    {
        foreach (AppearanceStateOverride overrideEntry in overrides)
        {
            // When several overrides share a mood, the first one wins.
            if (overrideEntry.mood == mood)
            {
                return overrideEntry;
            }
        }

        return null;
    }

    // Apply an appearance state override
    private void ApplyOverride(SavedAppearance baseAppearance, AppearanceStateOverride stateOverride, (AppearanceType type, int slot) key)
    {
        // Only the asset changes: type, slot and colours come from the base item, and colours are
        // applied by layer index.
        Appearance overrideAppearance = stateOverride.overrideAppearance;

        // Create preview appearance for override
        SavedAppearance previewAppearance = new SavedAppearance
        {
            appearanceName = overrideAppearance.name,
            appearanceType = baseAppearance.appearanceType,
            slotIndex = baseAppearance.slotIndex,
            layersHSV = baseAppearance.layersHSV
        };

        currentOverrideDict[key] = previewAppearance;

        // Apply the override appearance (temporary display, not saved)
        if (setAppearanceSprites != null)
        {
            // The slot is emptied before the override layers are spawned, then all sprites are
            // rebound so the new layers are picked up.
            setAppearanceSprites.UnloadAppearancePublic(baseAppearance.appearanceType, baseAppearance.slotIndex);
            setAppearanceSprites.SpawnAppearanceLayersPublic(overrideAppearance, previewAppearance.layersHSV, baseAppearance.slotIndex);
            setAppearanceSprites.RebindAllSpritesPublic();
        }

        // Note: We do NOT call SetActiveAppearance() here as this is just a preview
        // The override should not be saved to playerData
    }

    // Revert to base appearance
    private void RevertToBase(SavedAppearance appearance, (AppearanceType type, int slot) key)
    {
        currentOverrideDict.Remove(key);

        if (!baseAppearanceDict.TryGetValue(key, out SavedAppearance baseAppearance))
        {
            // With no base entry, the slot is left as currently displayed.
            return;
        }

        // Restore to base appearance
        if (setAppearanceSprites == null)
        {
            return;
        }

        // Unloads by the current entry's type and slot, but spawns the base entry's asset and
        // colours.
        setAppearanceSprites.UnloadAppearancePublic(appearance.appearanceType, appearance.slotIndex);

        string appearanceKey = $"{baseAppearance.appearanceType}.{baseAppearance.appearanceName}";
        if (appearanceManager.appearanceDict.TryGetValue(appearanceKey, out Appearance appearanceAsset))
        {
            setAppearanceSprites.SpawnAppearanceLayersPublic(appearanceAsset, baseAppearance.layersHSV, appearance.slotIndex);
            setAppearanceSprites.RebindAllSpritesPublic();
        }
    }

    /// <summary>
    /// Call after the equipped set changes, so later reverts use the new base. The current mood is
    /// then reapplied.
    /// </summary>
    public void RefreshBaseAppearances()
    {
        StoreBaseAppearances();
        ApplyMoodBasedAppearances(currentMood);
    }
}
