/*
 * Connects six colour-picker widgets (spectrum, HSV sliders, hex field, dropper, undo history and
 * swatches) to one colourable layer of the active appearance, or to the head's first layer colour
 * in skin mode. Every widget event first mirrors the colour onto the other widgets under the
 * isUpdatingColour guard. OnAnyColourChanged then writes the colour into the shared
 * AppliedLayerColours array, or the head appearance, and previews it, doing the full apply at most
 * once per throttle window. Initialise must run before OnStartCustomiseColour or
 * OnStartCustomiseSkinColour, which set the mode and layer, swap panels and load the widgets.
 * Exiting adds a swatch, clears history and raises OnColourSaved.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;
using SwordSlashStudio.UI;

[System.Serializable]
public class CustomiseAppearanceColours
{
  /// <summary>
  /// Set only by Initialise, and dereferenced by nearly every other method, so Initialise must run
  /// before any button or widget event arrives.
  /// </summary>
  private CustomiseColour customiseColour;

  [SerializeField] private GameObject colourCustomisationPanel;
  [SerializeField] private GameObject appearanceCustomisationPanel;
  [SerializeField] private BetterButton exitButton;

  [Header("Scripts")]
  [SerializeField] private ColourSelectionSpectrum colourSelectionSpectrum;
  [SerializeField] private ColourSelectionHSV colourSelectionHSV;
  [SerializeField] private ColourSelectionHistorySwatches colourSelectionHistorySwatches;
  [SerializeField] private ColourSelectionHistory colourSelectionHistory;
  [SerializeField] private ColourSelectionDropper colourSelectionDropper;
  [SerializeField] private ColourSelectionHex colourSelectionHex;

  /// <summary>
  /// Indexes AppliedLayerColours and ColourButtons in layer mode. It is forced to 0 in skin mode,
  /// where it also indexes the head's layersHSV when history is recorded.
  /// </summary>
  private int activeLayerIndex;
  /// <summary>
  /// Chooses the destination of edits: the head appearance through AppearanceManager when true, the
  /// shared AppliedLayerColours array when false. Entry sets it, and exit clears it only when it
  /// was true.
  /// </summary>
  private bool isSkinColourMode;
  /// <summary>
  /// Re-entrancy guard held while a colour is pushed into the other widgets. If a widget's
  /// SetColour raises its own change event, the handler returns at once instead of echoing the
  /// colour back.
  /// </summary>
  private bool isUpdatingColour;

  // Performance optimization: throttle color updates
  private float lastColorUpdateTime = 0f;
  /// <summary>
  /// Example: changes at 1.000 s and 1.010 s are 0.010 apart, which is below 0.016. The second
  /// change still updates the array and the button preview but skips the full apply.
  /// </summary>
  private const float COLOR_UPDATE_THROTTLE = 0.016f; // ~60 FPS

  /// <summary>
  /// Raised in layer mode so the owner re-applies AppliedLayerColours. CustomiseColour answers it
  /// with ApplyColours.
  /// </summary>
  public UnityAction OnColourApplied;
  /// <summary>
  /// Raised on exit after history is cleared. CustomiseColour answers it with SaveColours.
  /// </summary>
  public UnityAction OnColourSaved;

  public int ActiveLayerIndex => activeLayerIndex;

  /// <summary>
  /// Called once from CustomiseColour.Awake. The exit listener is added without removing earlier
  /// ones.
  /// </summary>
  public void Initialise(CustomiseColour _customiseColour)
  {
    customiseColour = _customiseColour;

    colourSelectionSpectrum.Initialise();
    colourSelectionHSV.Initialise();
    colourSelectionHistorySwatches.Initialise();
    colourSelectionHistory.Initialise();
    // The dropper is the only widget handed the CustomiseColour.
    colourSelectionDropper.Initialise(customiseColour);
    colourSelectionHex.Initialise();

    BindColourSelectionEvents();

    exitButton.onClick.AddListener(ExitColourCustomisation);
  }

  private void BindColourSelectionEvents()
  {
    // Spectrum and HSV also expose a completion event, used only to record history once per drag.
    colourSelectionSpectrum.OnColourChanged += OnSpectrumColourChanged;
    colourSelectionSpectrum.OnColourChangeComplete += OnSpectrumColourChangeComplete;
    colourSelectionHSV.OnColourChanged += OnHSVColourChanged;
    colourSelectionHSV.OnColourChangeComplete += OnHSVColourChangeComplete;
    colourSelectionHistorySwatches.OnSwatchSelected += OnSwatchSelected;
    colourSelectionHistory.OnHistoryColorSelected += OnHistoryColorSelected;
    colourSelectionDropper.OnColorPicked += OnDropperColorPicked;
    colourSelectionHex.OnHexColorChanged += OnHexColorChanged;
  }

  /// <summary>
  /// The hex field is the source, so only spectrum and HSV are synced. The pick is recorded to
  /// history straight away.
  /// </summary>
  private void OnHexColorChanged(float hue, float saturation, float brightness)
  {
    if (isUpdatingColour) return;

    isUpdatingColour = true;
    colourSelectionSpectrum.SetColour(hue, saturation, brightness);
    colourSelectionHSV.SetColour(hue, saturation, brightness);
    // The guard covers only the widget sync. The apply and history steps run with it cleared.
    isUpdatingColour = false;

    OnAnyColourChanged(hue, saturation, brightness);
    RecordCurrentColorToHistory();
  }

  /// <summary>
  /// The dropper is not itself a value display, so all three value widgets are synced.
  /// </summary>
  private void OnDropperColorPicked(float hue, float saturation, float brightness)
  {
    if (isUpdatingColour) return;

    isUpdatingColour = true;
    colourSelectionSpectrum.SetColour(hue, saturation, brightness);
    colourSelectionHSV.SetColour(hue, saturation, brightness);
    colourSelectionHex.SetColor(hue, saturation, brightness);
    isUpdatingColour = false;

    OnAnyColourChanged(hue, saturation, brightness);
    RecordCurrentColorToHistory();
  }

  private void OnHistoryColorSelected(float hue, float saturation, float brightness)
  {
    if (isUpdatingColour) return;

    isUpdatingColour = true;
    colourSelectionSpectrum.SetColour(hue, saturation, brightness);
    colourSelectionHSV.SetColour(hue, saturation, brightness);
    colourSelectionHex.SetColor(hue, saturation, brightness);
    isUpdatingColour = false;

    OnAnyColourChanged(hue, saturation, brightness);
  }

  private void OnSwatchSelected(float hue, float saturation, float brightness)
  {
    if (isUpdatingColour) return;

    isUpdatingColour = true;
    colourSelectionSpectrum.SetColour(hue, saturation, brightness);
    colourSelectionHSV.SetColour(hue, saturation, brightness);
    colourSelectionHex.SetColor(hue, saturation, brightness);
    isUpdatingColour = false;

    OnAnyColourChanged(hue, saturation, brightness);
    RecordCurrentColorToHistory();
  }

  /// <summary>
  /// Mid-drag events sync the other widgets and apply, but record nothing.
  /// </summary>
  private void OnSpectrumColourChanged(float hue, float saturation, float brightness)
  {
    if (isUpdatingColour) return;

    isUpdatingColour = true;
    colourSelectionHSV.SetColour(hue, saturation, brightness);
    colourSelectionHex.SetColor(hue, saturation, brightness);
    isUpdatingColour = false;

    OnAnyColourChanged(hue, saturation, brightness);
  }

  /// <summary>
  /// Slider and spectrum drags go to the undo history only when the drag completes, so one drag is
  /// one undo step. The drag's last change may have fallen inside the throttle window, so the
  /// final colour is applied first. Hex, dropper and swatch picks record immediately. Picking from
  /// history records nothing.
  /// </summary>
  private void OnSpectrumColourChangeComplete(float hue, float saturation, float brightness)
  {
    // Bypasses both the guard and the throttle. In layer mode the array already holds this colour
    // from the last change event, so only the re-apply matters; the HSV built here is used in skin
    // mode.
    ApplyColourChanges(new HSV(hue * 360f, saturation * 100f, brightness * 100f));
    RecordCurrentColorToHistory();
  }

  private void OnHSVColourChanged(float hue, float saturation, float brightness)
  {
    if (isUpdatingColour) return;

    isUpdatingColour = true;
    colourSelectionSpectrum.SetColour(hue, saturation, brightness);
    colourSelectionHex.SetColor(hue, saturation, brightness);
    isUpdatingColour = false;

    OnAnyColourChanged(hue, saturation, brightness);
  }

  private void OnHSVColourChangeComplete(float hue, float saturation, float brightness)
  {
    // Same completion handling as the spectrum: force a final apply, then record one history
    // entry.
    ApplyColourChanges(new HSV(hue * 360f, saturation * 100f, brightness * 100f));
    RecordCurrentColorToHistory();
  }

  private void RecordCurrentColorToHistory()
  {
    // Reads the live applied entry (the head's colours in skin mode), so this must run after the
    // colour has been written.
    HSV[] appliedColours = isSkinColourMode
      ? customiseColour.AppearanceManager.GetActiveAppearance(AppearanceType.Head, 0)?.layersHSV
      : customiseColour.AppliedLayerColours;
    // Nothing is recorded when there is no array or the index is past its end, for example a head
    // with no layer colours.
    if (appliedColours != null && activeLayerIndex < appliedColours.Length)
    {
      colourSelectionHistory.RecordColorChange(appliedColours[activeLayerIndex]);
    }
  }

  private void OnAnyColourChanged(float hue, float saturation, float brightness)
  {
    // Performance optimization: throttle frequent updates to ~60 FPS
    float currentTime = Time.unscaledTime;
    bool shouldApplyChanges = (currentTime - lastColorUpdateTime) >= COLOR_UPDATE_THROTTLE;

    // Widget values arrive as 0–1 fractions and are stored as hue 0–360 and saturation and value
    // 0–100. For example, (0.5, 0.2, 1) becomes HSV(180, 20, 100).
    HSV newHSV = new HSV(hue * 360f, saturation * 100f, brightness * 100f);

    if (isSkinColourMode)
    {
      // The button preview is set on every call, even throttled ones, so the swatch follows the
      // cursor.
      ColourButtonComponent button = customiseColour.SkinColourButton;
      Color previewColor = Color.HSVToRGB(hue, saturation, brightness);
      button.colourImage.color = previewColor;

      if (shouldApplyChanges)
      {
        ApplySkinColor(newHSV);
        // The timestamp moves only when an apply happens, so skipped calls don't extend the
        // window.
        lastColorUpdateTime = currentTime;
      }
      return;
    }

    // Skin mode has already returned, so it never touches AppliedLayerColours.
    HSV[] appliedColours = customiseColour.AppliedLayerColours;
    if (appliedColours != null && activeLayerIndex < appliedColours.Length)
    {
      // The property returns CustomiseColour's own array, so this writes the owner's state
      // directly. The write happens on every call, throttled or not, so the array always holds the
      // latest colour.
      appliedColours[activeLayerIndex] = newHSV;

      ColourButtonComponent[] buttons = customiseColour.ColourButtons;
      // There may be fewer buttons than layers; the preview is skipped for layers without a
      // button.
      if (activeLayerIndex < buttons.Length)
      {
        Color previewColor = Color.HSVToRGB(hue, saturation, brightness);
        buttons[activeLayerIndex].colourImage.color = previewColor;
      }

      if (shouldApplyChanges)
      {
        ApplyColourChanges(newHSV);
        lastColorUpdateTime = currentTime;
      }
    }
  }

  /// <summary>
  /// Skin mode writes the colour itself. Layer mode only notifies, because the array was already
  /// written.
  /// </summary>
  private void ApplyColourChanges(HSV newHSV)
  {
    if (isSkinColourMode)
    {
      ApplySkinColor(newHSV);
    }
    else
    {
      OnColourApplied?.Invoke();
    }
  }

  /// <summary>
  /// Writes the head's slot 0 through AppearanceManager.UpdateColors, then tints both body sprites
  /// and the skin button.
  /// </summary>
  private void ApplySkinColor(HSV newHSV)
  {
    AppearanceManager manager = customiseColour.AppearanceManager;

    SavedAppearance? headAppearance = manager.GetActiveAppearance(AppearanceType.Head, 0);
    if (headAppearance.HasValue)
    {
      // Builds a new array with slot 0 replaced and hands that to UpdateColors, leaving the array
      // read from headAppearance unchanged.
      HSV[] updatedColours = CloneAndUpdateColor(headAppearance.Value.layersHSV, 0, newHSV);
      manager.UpdateColors(AppearanceType.Head, updatedColours, 0);
    }

    // Directly update sprite renderer colors for immediate visual feedback (fallback)
    SpriteRenderer layer1Spr = customiseColour.BodyLayer1SpriteRenderer;
    if (layer1Spr != null)
    {
      Color color1Val = Color.HSVToRGB(newHSV.h / 360f, newHSV.s / 100f, newHSV.v / 100f);
      layer1Spr.color = color1Val;
    }

    SpriteRenderer layer2Spr = customiseColour.BodyLayer2SpriteRenderer;
    if (layer2Spr != null)
    {
      HSV hsvOffset = customiseColour.BodyLayer2HSVOffset;
      // C# % keeps the sign, so negative sums are wrapped up. For example, 350 + 20 = 370 gives
      // 10, and 10 − 30 = −20 gives 340. Saturation and value are clamped instead, so 90 + 20
      // gives 100.
      float h = (newHSV.h + hsvOffset.h) % 360f;
      if (h < 0f) h += 360f;
      float s = Mathf.Clamp(newHSV.s + hsvOffset.s, 0f, 100f);
      float v = Mathf.Clamp(newHSV.v + hsvOffset.v, 0f, 100f);
      Color color2Val = Color.HSVToRGB(h / 360f, s / 100f, v / 100f);
      layer2Spr.color = color2Val;
    }

    ColourButtonComponent button = customiseColour.SkinColourButton;
    Color previewColor = Color.HSVToRGB(newHSV.h / 360f, newHSV.s / 100f, newHSV.v / 100f);
    button.colourImage.color = previewColor;
  }

  /// <summary>
  /// Returns a new array with newColor at index. A null or empty input yields a one-element array
  /// whatever index is. An index past the end grows the array to index + 1: length 2 with index 3
  /// gives length 4, and slot 2 stays HSV(0, 0, 0).
  /// </summary>
  private HSV[] CloneAndUpdateColor(HSV[] originalColors, int index, HSV newColor)
  {
    HSV[] newColors;

    if (originalColors == null || originalColors.Length == 0)
    {
      newColors = new HSV[] { newColor };
    }
    else if (index < originalColors.Length)
    {
      newColors = new HSV[originalColors.Length];
      Array.Copy(originalColors, newColors, originalColors.Length);
      newColors[index] = newColor;
    }
    else
    {
      newColors = new HSV[index + 1];
      if (originalColors.Length > 0)
      {
        Array.Copy(originalColors, newColors, originalColors.Length);
      }
      newColors[index] = newColor;
    }

    return newColors;
  }

  /// <summary>
  /// Clears listeners before adding, so repeated calls don't stack handlers on the same button.
  /// </summary>
  public void BindAppearanceColourButtons()
  {
    ColourButtonComponent[] buttons = customiseColour.ColourButtons;
    for (int layerIndex = 0; layerIndex < buttons.Length; layerIndex++)
    {
      // Each lambda gets its own copy. Capturing layerIndex itself would hand every button the
      // loop's final value.
      int capturedIndex = layerIndex;
      buttons[layerIndex].button.onClick.RemoveAllListeners();
      buttons[layerIndex].button.onClick.AddListener(() => OnStartCustomiseColour(capturedIndex));
    }
  }

  public void BindSkinColourButton(ColourButtonComponent skinButton)
  {
    skinButton.button.onClick.RemoveAllListeners();
    skinButton.button.onClick.AddListener(OnStartCustomiseSkinColour);
  }

  /// <summary>
  /// Repaints the skin button and body sprites from the stored head colour without writing to the
  /// appearance. If the head has no layer colours, nothing changes.
  /// </summary>
  public void LoadSkinButtonColor()
  {
    AppearanceManager manager = customiseColour.AppearanceManager;

    SavedAppearance? headAppearance = manager.GetActiveAppearance(AppearanceType.Head, 0);
    if (headAppearance.HasValue && headAppearance.Value.layersHSV != null && headAppearance.Value.layersHSV.Length > 0)
    {
      HSV hsv = headAppearance.Value.layersHSV[0];
      Color headColor = Color.HSVToRGB(hsv.h / 360f, hsv.s / 100f, hsv.v / 100f);
      customiseColour.SkinColourButton.colourImage.color = headColor;

      // Also apply to sprite renderers
      SpriteRenderer layer1Spr = customiseColour.BodyLayer1SpriteRenderer;
      if (layer1Spr != null)
      {
        layer1Spr.color = headColor;
      }

      SpriteRenderer layer2Spr = customiseColour.BodyLayer2SpriteRenderer;
      if (layer2Spr != null)
      {
        HSV hsvOffset = customiseColour.BodyLayer2HSVOffset;
        float h = (hsv.h + hsvOffset.h) % 360f;
        if (h < 0f) h += 360f;
        float s = Mathf.Clamp(hsv.s + hsvOffset.s, 0f, 100f);
        float v = Mathf.Clamp(hsv.v + hsvOffset.v, 0f, 100f);
        Color layer2Color = Color.HSVToRGB(h / 360f, s / 100f, v / 100f);
        layer2Spr.color = layer2Color;
      }
    }
  }

  /// <summary>
  /// Skin entry always edits head layer 0. If no head colour exists, the panel still opens with the
  /// widgets showing their previous colour and history is not started.
  /// </summary>
  public void OnStartCustomiseSkinColour()
  {
    isSkinColourMode = true;
    activeLayerIndex = 0;

    colourCustomisationPanel.SetActive(true);
    appearanceCustomisationPanel.SetActive(false);

    // Updates all canvases so the newly shown panel has current layout before the widgets are set.
    Canvas.ForceUpdateCanvases();

    AppearanceManager manager = customiseColour.AppearanceManager;
    SavedAppearance? headAppearance = manager.GetActiveAppearance(AppearanceType.Head, 0);
    if (headAppearance.HasValue && headAppearance.Value.layersHSV != null && headAppearance.Value.layersHSV.Length > 0)
    {
      HSV hsv = headAppearance.Value.layersHSV[0];

      float h = hsv.h / 360f;
      float s = hsv.s / 100f;
      float v = hsv.v / 100f;

      // Guarded so loading the stored colour doesn't count as an edit and trigger an apply.
      isUpdatingColour = true;
      colourSelectionSpectrum.SetColour(h, s, v);
      colourSelectionHSV.SetColour(h, s, v);
      colourSelectionHex.SetColor(h, s, v);
      isUpdatingColour = false;

      // Seeds history with the starting colour, so the first undo step leads back to it.
      colourSelectionHistory.StartColorSelection(hsv);
    }
  }

  public void OnStartCustomiseColour(int layerIndex)
  {
    isSkinColourMode = false;
    activeLayerIndex = layerIndex;

    colourCustomisationPanel.SetActive(true);
    appearanceCustomisationPanel.SetActive(false);

    Canvas.ForceUpdateCanvases();

    // An out-of-range index logs a warning in LoadLayerColour, and the range check below then
    // skips starting history.
    LoadLayerColour(layerIndex);

    HSV[] appliedColours = customiseColour.AppliedLayerColours;
    if (appliedColours != null && activeLayerIndex < appliedColours.Length)
    {
      colourSelectionHistory.StartColorSelection(appliedColours[activeLayerIndex]);
    }
  }

  /// <summary>
  /// Converts stored ranges back to widget fractions. For example, HSV(90, 50, 25) becomes (0.25,
  /// 0.5, 0.25).
  /// </summary>
  private void LoadLayerColour(int layerIndex)
  {
    HSV[] appliedColours = customiseColour.AppliedLayerColours;
    if (appliedColours == null || layerIndex >= appliedColours.Length)
    {
      Debug.LogWarning($"Cannot load layer colour: layer {layerIndex} not found");
      return;
    }

    HSV layerHSV = appliedColours[layerIndex];
    float hue = layerHSV.h / 360f;
    float saturation = layerHSV.s / 100f;
    float brightness = layerHSV.v / 100f;

    isUpdatingColour = true;
    colourSelectionSpectrum.SetColour(hue, saturation, brightness);
    colourSelectionHSV.SetColour(hue, saturation, brightness);
    colourSelectionHex.SetColor(hue, saturation, brightness);
    isUpdatingColour = false;
  }

  /// <summary>
  /// Reloads the widgets for the current index after reset or randomise replace the array, even
  /// while the panel is hidden.
  /// </summary>
  public void RefreshActiveLayerColour()
  {
    LoadLayerColour(activeLayerIndex);
  }

  /// <summary>
  /// In skin mode, exit commits the head colour: swatch, silent manager update and PlayerData. In
  /// layer mode, exit only adds the swatch; saving is left to the OnColourSaved subscriber.
  /// </summary>
  private void ExitColourCustomisation()
  {
    if (isSkinColourMode)
    {
      AppearanceManager manager = customiseColour.AppearanceManager;
      SavedAppearance? headAppearance = manager.GetActiveAppearance(AppearanceType.Head, 0);
      if (headAppearance.HasValue && headAppearance.Value.layersHSV != null && headAppearance.Value.layersHSV.Length > 0)
      {
        HSV currentHSV = headAppearance.Value.layersHSV[0];
        colourSelectionHistorySwatches.AddColorToHistory(currentHSV);
        manager.UpdateColorsSilently(AppearanceType.Head, headAppearance.Value.layersHSV, 0);
        customiseColour.PlayerData.UpdateActiveAppearance(headAppearance.Value);
      }

      isSkinColourMode = false;
    }
    else
    {
      HSV[] appliedColours = customiseColour.AppliedLayerColours;
      if (appliedColours != null && activeLayerIndex < appliedColours.Length)
      {
        HSV currentHSV = appliedColours[activeLayerIndex];
        colourSelectionHistorySwatches.AddColorToHistory(currentHSV);
      }
    }

    // History is per editing session, so it is cleared before the save event and the panel swap.
    colourSelectionHistory.Clear();
    OnColourSaved?.Invoke();

    colourCustomisationPanel.SetActive(false);
    appearanceCustomisationPanel.SetActive(true);
  }
}
