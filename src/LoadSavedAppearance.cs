using UnityEngine;

[System.Serializable]
public class LoadSavedAppearance
{
    private AppearanceManager appearanceManager;
    private SaveAppearance saveAppearance;

    // PlayerData reference from GameManager
    private PlayerData playerData => GameManager.PlayerData;

    // Initialisation method to be called by CustomiseAppearance
    public void Initialise(AppearanceManager _appearanceManager)
    {
        appearanceManager = _appearanceManager;
    }

    // Set the SaveAppearance reference (called by CustomiseAppearance)
    public void SetSaveAppearance(SaveAppearance _saveAppearance)
    {
        saveAppearance = _saveAppearance;
    }

    // Load all saved appearances for each type using GetAllActiveAppearance
    public void Load()
    {
        // Reads GameManager.PlayerData, not appearanceManager.PlayerData.
        SavedAppearance[] savedAppearanceArray = playerData.GetAllActiveAppearance();

        if (savedAppearanceArray == null || savedAppearanceArray.Length == 0)
        {
            Debug.LogWarning("No saved appearances found in playerData");
            // An empty or missing save leaves the display as it is and never touches the saving
            // flag.
            return;
        }

        // Suppress saving during initial load - no need to save back immediately after loading
        if (saveAppearance != null)
        {
            // Stops SaveAppearance writing each loaded entry straight back to PlayerData.
            saveAppearance.SuppressSaving(true);
        }

        foreach (SavedAppearance savedAppearance in savedAppearanceArray)
        {
            appearanceManager.SetActiveAppearance(savedAppearance);
        }

        // Re-enable saving after load completes
        if (saveAppearance != null)
        {
            saveAppearance.SuppressSaving(false);
        }
    }
}
