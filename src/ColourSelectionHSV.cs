using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[Serializable]
public class ColourSelectionHSV
{
    public event Action<float, float, float> OnColourChanged;
    public event Action<float, float, float> OnColourChangeComplete;

    [Header("HSV Sliders")]
    [SerializeField]
    private Slider hueSlider;
    
    [SerializeField]
    private Slider saturationSlider;
    
    [SerializeField]
    private Slider brightnessSlider;

    [Header("Image References")]
    [SerializeField]
    private Image saturationBarImage;
    
    [SerializeField]
    private Image brightnessBarImage;

    [Header("Input Fields")]
    [SerializeField]
    private TMP_InputField hueInputField;
    
    [SerializeField]
    private TMP_InputField saturationInputField;
    
    [SerializeField]
    private TMP_InputField brightnessInputField;

    private Material saturationBarMat;

    /// <summary>
    /// Called to initialise the HSV selection process and setup all listeners
    /// </summary>
    public void Initialise()
    {
        EnsureSaturationMaterial();
        
        // Setup slider listeners
        hueSlider.onValueChanged.AddListener(OnUpdateHue);
        saturationSlider.onValueChanged.AddListener(OnUpdateSaturation);
        brightnessSlider.onValueChanged.AddListener(OnUpdateBrightness);

        // Setup slider release listeners
        AddSliderPointerUpListener(hueSlider);
        AddSliderPointerUpListener(saturationSlider);
        AddSliderPointerUpListener(brightnessSlider);

        // Setup input field listeners
        if (hueInputField != null)
        {
            // The 0-360 and 0-100 limits must match each slider's min and max, or typed values and
            // dragged values will disagree.
            hueInputField.onValueChanged.AddListener(input => OnInputChanged(input, hueSlider, 0f, 360f, hueInputField));
            hueInputField.onEndEdit.AddListener(_ => OnInputFieldComplete());
        }
        
        if (saturationInputField != null)
        {
            saturationInputField.onValueChanged.AddListener(input => OnInputChanged(input, saturationSlider, 0f, 100f, saturationInputField));
            saturationInputField.onEndEdit.AddListener(_ => OnInputFieldComplete());
        }
        
        if (brightnessInputField != null)
        {
            brightnessInputField.onValueChanged.AddListener(input => OnInputChanged(input, brightnessSlider, 0f, 100f, brightnessInputField));
            brightnessInputField.onEndEdit.AddListener(_ => OnInputFieldComplete());
        }

        // Initialize with current values
        UpdateInputField(hueInputField, hueSlider.value);
        UpdateInputField(saturationInputField, saturationSlider.value);
        UpdateInputField(brightnessInputField, brightnessSlider.value);
        // This tints the bars from the starting hue and raises OnColourChanged once with the
        // starting values. The fields were filled just above.
        OnUpdateHue(hueSlider.value);
    }

    /// <summary>
    /// Called when input field editing is finished to trigger completion callback
    /// </summary>
    private void OnInputFieldComplete()
    {
        // Slider ranges are 0-360 for hue and 0-100 for the others, while both events report 0-1
        // values. For example, a hue slider at 180 gives 0.5 and a saturation slider at 25 gives
        // 0.25.
        var hue = hueSlider.value / 360f;
        var saturation = saturationSlider.value / 100f;
        var brightness = brightnessSlider.value / 100f;
        // This reads the slider values, which OnInputChanged has already clamped and applied, so
        // the raw text typed is not used.
        OnColourChangeComplete?.Invoke(hue, saturation, brightness);
    }

    /// <summary>
    /// Called when input changes. Verifies inputs are valid and clamps them to the slider.
    /// </summary>
    /// <param name="input">The value of input</param>
    /// <param name="slider">The slider for this input</param>
    /// <param name="min">The minimum allowed value</param>
    /// <param name="max">The maximum allowed value</param>
    /// <param name="inputField">The input field to update</param>
    private void OnInputChanged(string input, Slider slider, float min, float max, TMP_InputField inputField)
    {
        // Empty or unparsable text leaves the slider, the field and the colour unchanged. Clearing
        // a field therefore raises no event.
        if (string.IsNullOrEmpty(input)) return;
        
        if (float.TryParse(input, out var value))
        {
            // Clamping to the range passed in is what reaches the slider. OnUpdateX then rewrites
            // the field as a rounded whole number, so typing 400 into hue shows 360 at once, and
            // 12.6 shows 13.
            value = Mathf.Clamp(value, min, max);
            
            // Update slider without triggering its ValueChanged callback
            slider.SetValueWithoutNotify(value);
            
            // Call the appropriate update function
            if (slider == hueSlider) OnUpdateHue(value);
            else if (slider == saturationSlider) OnUpdateSaturation(value);
            else if (slider == brightnessSlider) OnUpdateBrightness(value);
        }
    }

    /// <summary>
    /// Sets an input fields value when the slider is updated instead.
    /// </summary>
    /// <param name="inputField">The input field to update</param>
    /// <param name="value">The value to set it to</param>
    private void UpdateInputField(TMP_InputField inputField, float value)
    {
        if (inputField != null)
        {
            inputField.SetTextWithoutNotify(Mathf.RoundToInt(value).ToString());
        }
    }

    /// <summary>
    /// Checks if the saturation bar material is setup correctly.
    /// </summary>
    private void EnsureSaturationMaterial()
    {
        if (saturationBarMat == null && saturationBarImage != null)
        {
            // Working on a copy means setting _Hue does not change the shared material used by
            // other images. The copy is made only once, and later calls reuse it.
            saturationBarMat = new Material(saturationBarImage.material);
            saturationBarImage.material = saturationBarMat;
        }
    }

    /// <summary>
    /// Updates hue changes on the user interface and calls colour updates.
    /// </summary>
    /// <param name="value">The value of the slider.</param>
    private void OnUpdateHue(float value)
    {
        EnsureSaturationMaterial();
        
        float normH = value / 360f;
        if (saturationBarMat != null)
        {
            saturationBarMat.SetFloat("_Hue", normH);
            // Marking the material dirty makes the UI redraw with the new _Hue value.
            saturationBarImage.SetMaterialDirty();
        }
        // The brightness bar is tinted with the pure hue at full saturation and brightness,
        // regardless of the current saturation.
        Color hueColor = Color.HSVToRGB(normH, 1f, 1f);
        if (brightnessBarImage != null)
            brightnessBarImage.color = hueColor;
        if (hueInputField != null)
            hueInputField.SetTextWithoutNotify(Mathf.RoundToInt(value).ToString());
        
        UpdateColour();
    }

    /// <summary>
    /// Updates saturation changes on the user interface and calls colour updates.
    /// </summary>
    /// <param name="value">The value of the slider.</param>
    private void OnUpdateSaturation(float value)
    {
        if (saturationInputField != null)
            saturationInputField.SetTextWithoutNotify(Mathf.RoundToInt(value).ToString());
        
        UpdateColour();
    }

    /// <summary>
    /// Updates brightness changes on the user interface and calls colour updates.
    /// </summary>
    /// <param name="value">The value of the slider.</param>
    private void OnUpdateBrightness(float value)
    {
        if (brightnessInputField != null)
            brightnessInputField.SetTextWithoutNotify(Mathf.RoundToInt(value).ToString());
        
        UpdateColour();
    }

    /// <summary>
    /// Calls the OnColourChanged event and returns value back for use in UI.
    /// </summary>
    private void UpdateColour()
    {
        float normHue = hueSlider.value / 360f;
        float normSat = saturationSlider.value / 100f;
        float normBri = brightnessSlider.value / 100f;
        
        OnColourChanged?.Invoke(normHue, normSat, normBri);
    }
    
    /// <summary>
    /// Sets the colour picker UI from an external value. Does not call references to setting colours, useful for external changes.
    /// </summary>
    /// <param name="hue">The hue value (0-1).</param>
    /// <param name="saturation">The saturation value (0-1).</param>
    /// <param name="brightness">The brightness value (0-1).</param>
    public void SetColour(float hue, float saturation, float brightness)
    {
        EnsureSaturationMaterial();
        
        Debug.Log($"SetColour HSV: H:{hue} S:{saturation} V:{brightness}");
        
        // Remove listeners
        hueSlider.onValueChanged.RemoveListener(OnUpdateHue);
        saturationSlider.onValueChanged.RemoveListener(OnUpdateSaturation);
        brightnessSlider.onValueChanged.RemoveListener(OnUpdateBrightness);
        
        // Set values
        hueSlider.value = hue * 360f;
        saturationSlider.value = saturation * 100f;
        brightnessSlider.value = brightness * 100f;
        
        // Update colors
        if (saturationBarMat != null)
        {
            saturationBarMat.SetFloat("_Hue", hue);
            saturationBarImage.SetMaterialDirty();
        }
        Color hueColor = Color.HSVToRGB(hue, 1f, 1f);
        if (brightnessBarImage != null)
            brightnessBarImage.color = hueColor;
        
        // Update input fields
        UpdateInputField(hueInputField, hue * 360f);
        UpdateInputField(saturationInputField, saturation * 100f);
        UpdateInputField(brightnessInputField, brightness * 100f);
        
        // Add Listeners again
        hueSlider.onValueChanged.AddListener(OnUpdateHue);
        saturationSlider.onValueChanged.AddListener(OnUpdateSaturation);
        brightnessSlider.onValueChanged.AddListener(OnUpdateBrightness);
    }

    /// <summary>
    /// Sets the colour picker UI from an external color.
    /// </summary>
    /// <param name="color">The color to set the picker to.</param>
    public void SetColour(Color color)
    {
        // RGBToHSV yields h, s and v each in 0-1, which is the range the overload below expects.
        Color.RGBToHSV(color, out float h, out float s, out float v);
        SetColour(h, s, v);
    }
    
    /// <summary>
    /// Setups up listeners for when a slider is released. Used to save values.
    /// </summary>
    /// <param name="slider">The slider to add the listener to.</param>
    private void AddSliderPointerUpListener(Slider slider)
    {
        if (slider == null) return;
        
        // An existing EventTrigger is reused. Each call appends another PointerUp entry, so
        // running Initialise twice raises OnColourChangeComplete twice per release.
        var trigger = slider.gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>();
        if (trigger == null)
        {
            trigger = slider.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        }
        
        // PointerUp fires on the object where the press began, so releasing the drag off the
        // slider still completes the change.
        var entry = new UnityEngine.EventSystems.EventTrigger.Entry
        {
            eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp
        };
        entry.callback.AddListener(data => OnSliderPointerUp());
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// Invokes the OnColourChangeComplete with the current slider values. Used for the end of a colour change.
    /// </summary>
    private void OnSliderPointerUp()
    {
        float normHue = hueSlider.value / 360f;
        float normSat = saturationSlider.value / 100f;
        float normBri = brightnessSlider.value / 100f;
        
        OnColourChangeComplete?.Invoke(normHue, normSat, normBri);
    }
}
