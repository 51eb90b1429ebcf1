/*
 * Randomise button handler: gives each colourable layer of the active appearance a random colour,
 * then applies, saves and refreshes the widgets through CustomiseColour. It logs a warning and
 * stops if there is no active appearance, the appearance isn't in appearanceDict, or the
 * appearance has no colourable layers.
 */
using System;
using UnityEngine;
using SwordSlashStudio.UI;

[Serializable]
public class RandomiseAppearanceColours
{
  [SerializeField] private BetterButton randomiseButton;
  private CustomiseColour customiseColour;

  public void Initialise(CustomiseColour _customiseColour)
  {
    customiseColour = _customiseColour;

    if (randomiseButton != null)
    {
      randomiseButton.onClick.AddListener(RandomiseColours);
    }
  }

  private void RandomiseColours()
  {
    AppearanceManager manager = customiseColour.AppearanceManager;

    SavedAppearance? currentAppearance = manager.GetActiveAppearance(manager.ActiveAppearanceType, manager.ActiveSlotIndex);
    if (!currentAppearance.HasValue)
    {
      Debug.LogWarning("No active appearance found to randomise colors");
      return;
    }

    SavedAppearance savedAppearance = currentAppearance.Value;
    string appearanceName = savedAppearance.appearanceName;
    AppearanceType appearanceType = savedAppearance.appearanceType;

    // The key joins type and name with a dot, but this lookup uses appearanceDict rather than the
    // item-data dictionary LoadAppearanceColours uses.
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

    HSV[] randomColors = new HSV[colourableLayerCount];
    
    for (int i = 0; i < colourableLayerCount; i++)
    {
      // Every channel covers its full range, so greys and near-black results are possible.
      float randomHue = UnityEngine.Random.Range(0f, 360f);
      float randomSaturation = UnityEngine.Random.Range(0f, 100f);
      float randomBrightness = UnityEngine.Random.Range(0f, 100f);

      randomColors[i] = new HSV(randomHue, randomSaturation, randomBrightness);
    }

    // Replaces the array wholesale with the same length LoadColours would build.
    customiseColour.SetAppliedLayerColours(randomColors);

    ColourButtonComponent[] buttons = customiseColour.ColourButtons;
    // Only the colours are painted; button interactability is left as LoadColours set it.
    for (int i = 0; i < randomColors.Length && i < buttons.Length; i++)
    {
      Color buttonColor = Color.HSVToRGB(randomColors[i].h / 360f, randomColors[i].s / 100f, randomColors[i].v / 100f);
      buttons[i].colourImage.color = buttonColor;
    }

    // Apply, then save a copy into the appearance, then reload the widgets for the active layer
    // index.
    customiseColour.ApplyCurrentColours();
    customiseColour.SaveCurrentColours();
    customiseColour.RefreshColourUI();

    Debug.Log($"Randomised {colourableLayerCount} colors for '{appearanceName}'");
  }
}
