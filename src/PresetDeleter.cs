/*
 * Removes a preset by name from the player data and saves immediately; an empty or null name is
 * only logged.
 */
using UnityEngine;

/// <summary>
/// Handles deleting appearance presets from player data.
/// </summary>
[System.Serializable]
public class PresetDeleter
{
    public void Delete(string presetName, PlayerData playerData)
    {
        if (string.IsNullOrEmpty(presetName))
        {
            Debug.LogWarning("Cannot delete preset with empty name");
            return;
        }

        playerData.DeleteAppearancePreset(presetName);

        SaveManager.Save(playerData);

        Debug.Log($"Deleted preset: {presetName}");
    }
}
