using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles loading appearance presets and applying them to the player's active appearances.
/// </summary>
[System.Serializable]
public class PresetLoader
{
    /// <summary>
    /// Applies each appearance to the visuals first, then updates player data in one batch and
    /// writes the save. A null preset or null appearances array changes nothing.
    /// </summary>
    public void Load(AppearancePreset preset, PlayerData playerData, AppearanceManager appearanceManager)
    {
        if (preset == null || preset.appearances == null)
        {
            Debug.LogWarning("Cannot load null preset");
            return;
        }

        // Apply all appearances to the visual renderer
        foreach (var appearance in preset.appearances)
        {
            appearanceManager.SetActiveAppearance(appearance);
        }

        // Update player data in batch
        var appearances = new List<SavedAppearance>(preset.appearances);
        // Passed a new list rather than the preset's own array.
        playerData.BatchUpdateActiveAppearances(appearances);

        SaveManager.Save(playerData);

        Debug.Log($"Loaded preset: {preset.presetName}");
    }
}
