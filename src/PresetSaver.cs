using UnityEngine;

/// <summary>
/// Handles saving appearance presets to player data.
/// </summary>
[System.Serializable]
public class PresetSaver
{
    /// <summary>
    /// A null or empty name is rejected before anything is stored or written.
    /// </summary>
    public void Save(string presetName, PlayerData playerData, AppearanceManager appearanceManager)
    {
        if (string.IsNullOrEmpty(presetName))
        {
            Debug.LogWarning("Cannot save preset with empty name");
            return;
        }

        // Get all currently active appearances
        var activeAppearances = playerData.GetAllActiveAppearance();
        
        // Create a copy to avoid reference issues
        var appearancesCopy = new SavedAppearance[activeAppearances.Length];
        // Only the array is new; each element is assigned as it is.
        for (int i = 0; i < activeAppearances.Length; i++)
        {
            appearancesCopy[i] = activeAppearances[i];
        }

        // Save to player data
        playerData.SaveAppearancePreset(presetName, appearancesCopy);

        SaveManager.Save(playerData);

        Debug.Log($"Saved preset: {presetName}");
    }
}
