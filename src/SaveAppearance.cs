using UnityEngine;

/// <summary>
/// Writes active appearance changes to PlayerData when the manager raises OnUpdateActiveAppearance,
/// except during loads, batch reverts and no-save previews.
/// </summary>
[System.Serializable]
public class SaveAppearance
{
	private AppearanceManager appearanceManager;
	private bool isBatchSaving = false;
	/// <summary>
	/// Separate flags, so load suppression and batch reverts never clear each other.
	/// </summary>
	private bool isSuppressSaving = false;

	// Initialisation method called by CustomiseAppearance
	public void Initialise(AppearanceManager _appearanceManager)
	{
		appearanceManager = _appearanceManager;

		// Subscribe to appearance update events
		appearanceManager.OnUpdateActiveAppearance += OnAppearanceChanged;
	}

	// Allow temporary suppression of saving (e.g., during initial loads)
	public void SuppressSaving(bool suppress)
	{
		isSuppressSaving = suppress;
	}

	// Handle appearance changes - only save if this is the active appearance being modified
	private void OnAppearanceChanged(SavedAppearance savedAppearance)
	{
		// Skip if batch saving or suppress saving is enabled
		if (isBatchSaving || isSuppressSaving)
		{
			return;
		}

		// Skip if IsApplyingNoSaveChanges is set (preview changes don't need saving)
		if (appearanceManager.IsApplyingNoSaveChanges)
		{
			return;
		}

		// Check if this is the active appearance in its slot
		SavedAppearance? currentActive = appearanceManager.GetSavedAppearance(savedAppearance.appearanceType, savedAppearance.slotIndex);

		// Only save if this appearance is the active one being modified
		// Check if the appearance name matches the active appearance in that slot
		if (currentActive != null && currentActive.Value.appearanceName == savedAppearance.appearanceName)
		{
			// This is the active appearance being modified, save it
			SaveAppearanceToPlayerData(savedAppearance);
		}
	}

	// Revert all appearances to saved without saving the reverted previews
	public void RevertAndBatchSave()
	{
		// Events raised by RevertAllToSaved while this is set are ignored, so reverted previews
		// are never saved.
		isBatchSaving = true;

		Debug.Log("Reverting all appearances (no save needed - previews only)");
		appearanceManager.RevertAllToSaved();

		isBatchSaving = false;
	}

	// Helper method to save appearance to player data
	private void SaveAppearanceToPlayerData(SavedAppearance savedAppearance)
	{
		if (appearanceManager.PlayerData == null)
		{
			Debug.LogWarning("Cannot save appearance: PlayerData is null");
			return;
		}

		// Update the player's active appearance
		appearanceManager.PlayerData.UpdateActiveAppearance(savedAppearance);
	}
}
