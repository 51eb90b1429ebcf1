/*
 * Writes a copy of AppliedLayerColours into the active saved appearance, then passes it to
 * AppearanceManager and PlayerData. A null or empty array, or no active appearance, logs a warning
 * and saves nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class SaveAppearanceColours
{
  private CustomiseColour customiseColour;

  public void Initialise(CustomiseColour _customiseColour)
  {
    customiseColour = _customiseColour;
  }

  public void SaveColours()
  {
    AppearanceManager manager = customiseColour.AppearanceManager;
    PlayerData playerData = customiseColour.PlayerData;
    HSV[] appliedColours = customiseColour.AppliedLayerColours;

    if (appliedColours == null || appliedColours.Length == 0)
    {
      Debug.LogWarning("No colours to save");
      return;
    }

    AppearanceType activeType = manager.ActiveAppearanceType;
    int activeIndex = manager.ActiveSlotIndex;

    SavedAppearance? savedAppearanceNullable = manager.GetActiveAppearance(activeType, activeIndex);
    if (!savedAppearanceNullable.HasValue)
    {
      Debug.LogWarning("No active appearance to save colours for");
      return;
    }

    SavedAppearance saved = savedAppearanceNullable.Value;
    // A copy, so later live edits to the applied array don't alter the saved appearance.
    HSV[] colorsToSave = new HSV[appliedColours.Length];
    Array.Copy(appliedColours, colorsToSave, appliedColours.Length);
    // SavedAppearance is a value type (it is used as a Nullable), so this edits a local copy. The
    // change takes effect only through the two calls below.
    saved.layersHSV = colorsToSave;
    manager.SetActiveAppearance(saved);

    playerData.UpdateActiveAppearance(saved);
  }
}
