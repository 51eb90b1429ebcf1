/*
 * Reset button handler: replaces the active appearance's layer colours with each colourable
 * layer's defaultHSV, then applies, saves and refreshes the widgets. The lookup and its early
 * returns match RandomiseAppearanceColours.
 */
using System;
using UnityEngine;
using SwordSlashStudio.UI;

[Serializable]
public class ResetToDefaultColours
{
  [SerializeField] private BetterButton resetButton;
  private CustomiseColour customiseColour;

  public void Initialise(CustomiseColour _customiseColour)
  {
    customiseColour = _customiseColour;

    if (resetButton != null)
    {
      resetButton.onClick.AddListener(ResetColours);
    }
  }

  private void ResetColours()
  {
    AppearanceManager manager = customiseColour.AppearanceManager;

    SavedAppearance? currentAppearance = manager.GetActiveAppearance(manager.ActiveAppearanceType, manager.ActiveSlotIndex);
    if (!currentAppearance.HasValue)
    {
      Debug.LogWarning("No active appearance found to reset colors");
      return;
    }

    SavedAppearance savedAppearance = currentAppearance.Value;
    string appearanceName = savedAppearance.appearanceName;
    AppearanceType appearanceType = savedAppearance.appearanceType;

    string key = $"{appearanceType.ToString()}.{appearanceName}";

    if (!manager.appearanceDict.TryGetValue(key, out Appearance appearance))
    {
      Debug.LogWarning($"Appearance '{key}' not found in appearanceDict");
      return;
    }

    int colourableLayerCount = 0;
    foreach (AppearanceLayer layer in appearance.layers)
    {
      if (layer.canChangeColor)
      {
        colourableLayerCount++;
      }
    }

    if (colourableLayerCount == 0)
    {
      Debug.LogWarning("No color layers found in appearance");
      return;
    }

    // Defaults are packed in layer order, skipping layers that can't change colour, to match
    // LoadColours' indexing.
    HSV[] defaultColors = new HSV[colourableLayerCount];
    int index = 0;
    foreach (AppearanceLayer layer in appearance.layers)
    {
      if (layer.canChangeColor)
      {
        defaultColors[index] = layer.defaultHSV;
        index++;
      }
    }

    customiseColour.SetAppliedLayerColours(defaultColors);

    ColourButtonComponent[] buttons = customiseColour.ColourButtons;
    // Stops at whichever runs out first, the colours or the buttons.
    for (int i = 0; i < defaultColors.Length && i < buttons.Length; i++)
    {
      Color buttonColor = Color.HSVToRGB(defaultColors[i].h / 360f, defaultColors[i].s / 100f, defaultColors[i].v / 100f);
      buttons[i].colourImage.color = buttonColor;
    }

    // Same order as randomise: apply, save, then refresh the widgets.
    customiseColour.ApplyCurrentColours();
    customiseColour.SaveCurrentColours();
    customiseColour.RefreshColourUI();

    Debug.Log($"Reset {colourableLayerCount} colors to default for '{appearanceName}'");
  }
}
