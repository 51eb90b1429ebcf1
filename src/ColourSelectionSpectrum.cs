using System;
using UnityEngine;
using UnityEngine.UI;
using SwordSlashStudio.UI;

[Serializable]
public class ColourSelectionSpectrum
{
    public event Action<float, float, float> OnColourChanged;
    public event Action<float, float, float> OnColourChangeComplete;

    [SerializeField]
    private RectTransform handleRect;
    
    [SerializeField]
    private Image handleFillImage;

    [SerializeField]
    private BetterButton spectrumButton;
    
    [SerializeField]
    private RectTransform spectrumRect;
    
    [SerializeField]
    private Image spectrumImage;
    
    [SerializeField]
    private Camera canvasCamera;

    private Material spectrumMat;
    private static readonly string hueProperty = "_Hue";
    private float currentHue = 0f;

    /// <summary>
    /// Called to initialise the spectrum button process and setup all listeners
    /// </summary>
    public void Initialise()
    {
        EnsureSpectrumSetup();
        
        if (spectrumButton != null)
        {
            spectrumButton.BindOnPress(OnSpectrumPressed);
            spectrumButton.BindOnDrag(OnSpectrumDragged);
            spectrumButton.BindOnRelease(OnSpectrumReleased);
        }
    }

    /// <summary>
    /// Checks if the spectrum material is setup correctly and creates an instance if needed.
    /// </summary>
    private void EnsureSpectrumSetup()
    {
        if (spectrumMat == null)
        {
            // spectrumImage must be assigned, because there is no null check here. The copy stops
            // _Hue changes from reaching the shared material. It is made once and starts at
            // currentHue.
            spectrumMat = new Material(spectrumImage.material);
            spectrumImage.material = spectrumMat;
            spectrumMat.SetFloat(hueProperty, currentHue);
        }
    }
    
    private void MarkSpectrumDirty()
    {
        if (spectrumImage != null)
            spectrumImage.SetMaterialDirty();
    }

    /// <summary>
    /// When the spectrum is pressed add an update colour to a mouse position.
    /// </summary>
    private void OnSpectrumPressed()
    {
        UpdateColourFromMousePosition();
    }

    /// <summary>
    /// When the spectrum is dragged add an update colour to a mouse position.
    /// </summary>
    private void OnSpectrumDragged()
    {
        UpdateColourFromMousePosition();
    }

    /// <summary>
    /// When the spectrum is released invoke the OnColourChangeComplete with the values.
    /// </summary>
    private void OnSpectrumReleased()
    {
        // Get final values
        GetSaturationBrightnessFromPosition(handleRect.anchoredPosition, out float s, out float b);
        OnColourChangeComplete?.Invoke(currentHue, s, b);
    }

    /// <summary>
    /// Update the colours with regards to the mouse position.
    /// </summary>
    private void UpdateColourFromMousePosition()
    {
        EnsureSpectrumSetup();
        
        // canvasCamera is null for a Screen Space Overlay canvas. When no local point is found,
        // nothing is updated or raised.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
                spectrumRect,
                Input.mousePosition,
                canvasCamera,
                out var localPoint))
        {
            UpdateColourFromLocalPosition(localPoint);
        }
    }

    /// <summary>
    /// Using a local point update the colour of the fields
    /// </summary>
    /// <param name="localPoint"></param>
    private void UpdateColourFromLocalPosition(Vector2 localPoint)
    {
        // Clamp to spectrum bounds
        var rect = spectrumRect.rect;
        // Clamping keeps the handle inside the spectrum while dragging beyond its edge.
        localPoint.x = Mathf.Clamp(localPoint.x, rect.xMin, rect.xMax);
        localPoint.y = Mathf.Clamp(localPoint.y, rect.yMin, rect.yMax);

        // Update handle position
        handleRect.anchoredPosition = localPoint;

        // Get saturation and brightness from position
        GetSaturationBrightnessFromPosition(localPoint, out float saturation, out float brightness);

        // Update handle color
        var handleColor = Color.HSVToRGB(currentHue, saturation, brightness);
        if (handleFillImage != null)
        {
            handleFillImage.color = handleColor;
        }

        // Invoke colour changed event
        OnColourChanged?.Invoke(currentHue, saturation, brightness);
    }

    /// <summary>
    /// calcuate the saturation and brightness of a local position of the spectum.
    /// </summary>
    /// <param name="localPosition"></param>
    /// <param name="saturation"></param>
    /// <param name="brightness"></param>
    private void GetSaturationBrightnessFromPosition(Vector2 localPosition, out float saturation, out float brightness)
    {
        EnsureSpectrumSetup();
        
        var rect = spectrumRect.rect;
        // InverseLerp clamps to 0-1. X maps to saturation and Y to brightness. For example, with
        // xMin -100 and xMax 100, x = 50 gives saturation 0.75.
        saturation = Mathf.InverseLerp(rect.xMin, rect.xMax, localPosition.x);
        brightness = Mathf.InverseLerp(rect.yMin, rect.yMax, localPosition.y);
    }

    /// <summary>
    /// Sets the hue via an external source
    /// </summary>
    /// <param name="hue"></param>
    public void SetHue(float hue)
    {
        EnsureSpectrumSetup();
        
        currentHue = hue;
        
        if (spectrumMat != null)
        {
            spectrumMat.SetFloat(hueProperty, hue);
            MarkSpectrumDirty();
        }
        
        GetSaturationBrightnessFromPosition(handleRect.anchoredPosition, out float s, out float b);
        var newColor = Color.HSVToRGB(currentHue, s, b);
        
        if (handleFillImage != null)
        {
            handleFillImage.color = newColor;
        }
    }

    /// <summary>
    /// Sets the saturation and brightness via an external source
    /// </summary>
    /// <param name="saturation"></param>
    /// <param name="brightness"></param>
    public void SetSaturationBrightness(float saturation, float brightness)
    {
        EnsureSpectrumSetup();
        
        // Convert from normalized values to local position
        var rect = spectrumRect.rect;
        // Lerp clamps, so values outside 0-1 place the handle on the spectrum's edge. No event is
        // raised.
        var xPos = Mathf.Lerp(rect.xMin, rect.xMax, saturation);
        var yPos = Mathf.Lerp(rect.yMin, rect.yMax, brightness);
        
        handleRect.anchoredPosition = new Vector2(xPos, yPos);
        
        // Calculate the colour
        var handleColor = Color.HSVToRGB(currentHue, saturation, brightness);
        
        // Set the handles colour
        if (handleFillImage != null)
        {
            handleFillImage.color = handleColor;
        }
    }

    /// <summary>
    /// Gets the current colour from the hue, saturation, and brightness.
    /// </summary>
    /// <returns>The colour as a unity colour.</returns>
    public Color GetCurrentColour()
    {
        EnsureSpectrumSetup();
        
        // Saturation and brightness are stored only as the handle position, and hue only in
        // currentHue. This relies on the handle's anchoredPosition sharing the spectrum's local
        // space, meaning its anchors sit at the spectrum's pivot.
        GetSaturationBrightnessFromPosition(handleRect.anchoredPosition, out float saturation, out float brightness);
        return Color.HSVToRGB(currentHue, saturation, brightness);
    }
    
    /// <summary>
    /// Sets the colour using an external source
    /// </summary>
    /// <param name="hue"></param>
    /// <param name="saturation"></param>
    /// <param name="brightness"></param>
    public void SetColour(float hue, float saturation, float brightness)
    {
        Debug.Log($"SetColourSpectrum: H:{hue} S:{saturation} V:{brightness}");
        // Hue is set first so the handle colour set below uses the new hue. SetHue's own handle
        // colour uses the old position and is overwritten.
        SetHue(hue);
        SetSaturationBrightness(saturation, brightness);
    }

    /// <summary>
    /// Gets the current colour from the hue, saturation, and brightness as a hex string  (RRGGBB)
    /// </summary>
    /// <returns>The colour as a hex string (RRGGBB).</returns>
    public string GetCurrentColourAsHex()
    {
        // The result is six hex digits with no alpha and no leading '#'.
        return ColorUtility.ToHtmlStringRGB(GetCurrentColour());
    }
}
