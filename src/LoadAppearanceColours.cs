/*
 * Rebuilds AppliedLayerColours for the active appearance, one entry per colourable layer, taking
 * saved colours where present and layer defaults otherwise, and paints the layer buttons. It
 * reloads when the manager reports a type change, or an appearance update for the active type.
 * Whenever there is nothing to colour, it clears the array and disables every button.
 */
using UnityEngine;

[System.Serializable]
public class LoadAppearanceColours
{
  private CustomiseColour customiseColour;
  /// <summary>
  /// Set during a type-change load. If the manager raises an appearance update meanwhile, the
  /// handler skips it, so colours are not loaded twice.
  /// </summary>
  private bool isLoadingFromTypeChange = false;

  public void Initialise(CustomiseColour _customiseColour)
  {
    customiseColour = _customiseColour;

    AppearanceManager manager = customiseColour.AppearanceManager;
    manager.OnUpdateActiveAppearanceType += OnUpdateActiveAppearanceType;
    manager.OnUpdateActiveAppearance += OnUpdateActiveAppearance;
  }

  private void OnUpdateActiveAppearanceType(AppearanceType type)
  {
    isLoadingFromTypeChange = true;
    LoadColours();
    isLoadingFromTypeChange = false;
  }

  private void OnUpdateActiveAppearance(SavedAppearance savedAppearance)
  {
    if (isLoadingFromTypeChange) return;

    AppearanceManager manager = customiseColour.AppearanceManager;

    // Updates to appearances of other types don't affect the buttons, so they are ignored.
    if (savedAppearance.appearanceType == manager.ActiveAppearanceType)
    {
      LoadColours();
    }
  }

  public void LoadColours()
  {
    AppearanceManager manager = customiseColour.AppearanceManager;
    ColourButtonComponent[] buttons = customiseColour.ColourButtons;

    SavedAppearance? savedAppearanceNullable = manager.GetActiveAppearance(manager.ActiveAppearanceType, manager.ActiveSlotIndex);

    if (!savedAppearanceNullable.HasValue)
    {
      DisableAllButtons();
      customiseColour.SetAppliedLayerColours(null);
      return;
    }

    SavedAppearance savedAppearance = savedAppearanceNullable.Value;
    HSV[] savedColors = savedAppearance.layersHSV;

    // The appearance named "None" is treated as having no colourable layers.
    if (savedAppearance.appearanceName == "None")
    {
      DisableAllButtons();
      customiseColour.SetAppliedLayerColours(null);
      return;
    }

    if (manager.appearanceItemDataDict ==  null)
    {
      Debug.LogWarning("appearanceItemDataDict is null - may not be initialized yet");
      DisableAllButtons();
      customiseColour.SetAppliedLayerColours(null);
      return;
    }

    // Joins the type and the appearance name with a dot.
    string key = $"{savedAppearance.appearanceType}.{savedAppearance.appearanceName}";

    AppearanceItemData itemData;
    if (!manager.appearanceItemDataDict.TryGetValue(key, out itemData))
    {
      Debug.LogWarning($"Could not find AppearanceItemData for: {key}");
      DisableAllButtons();
      customiseColour.SetAppliedLayerColours(null);
      return;
    }

    AppearanceLayer[] layers = itemData.Appearance.layers;

    int colorableLayerCount = 0;
    for (int i = 0; i < layers.Length; i++)
    {
      if (layers[i].canChangeColor)
      {
        colorableLayerCount++;
      }
    }

    if (colorableLayerCount == 0)
    {
      DisableAllButtons();
      customiseColour.SetAppliedLayerColours(null);
      return;
    }

    // Saved colours are indexed by colourable-layer position, not raw layer position. For layers
    // [A colourable, B not, C colourable] with one saved colour, slot 0 is saved[0] and slot 1 is
    // C's default.
    HSV[] appliedColors = new HSV[colorableLayerCount];
    int index = 0;
    for (int i = 0; i < layers.Length; i++)
    {
      if (layers[i].canChangeColor)
      {
        if (savedColors != null && index < savedColors.Length)
        {
          appliedColors[index] = savedColors[index];
        }
        else
        {
          appliedColors[index] = layers[i].defaultHSV;
        }
        index++;
      }
    }

    customiseColour.SetAppliedLayerColours(appliedColors);

    // Buttons beyond the layer count are disabled and cleared. With 4 buttons and 2 layers,
    // buttons 2 and 3 are off.
    for (int i = 0; i < buttons.Length; i++)
    {
      if (i < appliedColors.Length)
      {
        HSV hsv = appliedColors[i];
        Color buttonColor = Color.HSVToRGB(hsv.h / 360f, hsv.s / 100f, hsv.v / 100f);
        buttons[i].colourImage.color = buttonColor;
        buttons[i].button.interactable = true;
      }
      else
      {
        buttons[i].button.interactable = false;
        buttons[i].colourImage.color = Color.clear;
      }
    }
  }

  private void DisableAllButtons()
  {
    ColourButtonComponent[] buttons = customiseColour.ColourButtons;
    for (int i = 0; i < buttons.Length; i++)
    {
      buttons[i].button.interactable = false;
      buttons[i].colourImage.color = Color.clear;
    }
  }
}
