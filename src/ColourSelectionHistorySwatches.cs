/*
 * Shows the most recently used colours on up to four swatch buttons, newest first. A clicked
 * swatch's colour is reported through OnSwatchSelected, with h divided by 360 and s and v by 100.
 * AddColorToHistory moves a colour to the front. Initialise must run first to size the list and
 * attach the click listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LanvoNor.UI;

[System.Serializable]
public class ColourSelectionHistorySwatches
{
    [SerializeField]
    private SwatchButtonComponent[] swatchButtonComps;
    
    private HSV[] swatchHistory;
    private const int MAX_SWATCH_HISTORY = 4;
    
    public UnityAction<float, float, float> OnSwatchSelected;
    
    [System.Serializable]
    private struct SwatchButtonComponent
    {
        public BetterButton button;
        public Image swatchImage;
    }
    
    public void Initialise()
    {
        // Slots start as HSV(0, 0, 100), which the display converts to white. Buttons beyond the
        // list size are cleared and disabled.
        swatchHistory = new HSV[Mathf.Min(swatchButtonComps.Length, MAX_SWATCH_HISTORY)];
        for (int i = 0; i < swatchHistory.Length; i++)
        {
            swatchHistory[i] = new HSV(0f, 0f, 100f);
        }
        
        for (int i = 0; i < swatchButtonComps.Length; i++)
        {
            int index = i;
            swatchButtonComps[i].button.onClick.AddListener(() => OnSwatchClicked(index));
        }
        
        UpdateSwatchVisuals();
    }
    
    public void AddColorToHistory(HSV color)
    {
        int existingIndex = -1;
        for (int i = 0; i < swatchHistory.Length; i++)
        {
            // A near-match (see AreColorsEqual) is moved to the front instead of being added
            // again. With A,B,C,D, adding C shifts A and B down over C to give C,A,B,D, while
            // adding a new E drops D to give E,A,B,C.
            if (AreColorsEqual(swatchHistory[i], color))
            {
                existingIndex = i;
                break;
            }
        }
        
        if (existingIndex >= 0)
        {
            for (int i = existingIndex; i > 0; i--)
            {
                swatchHistory[i] = swatchHistory[i - 1];
            }
        }
        else
        {
            for (int i = swatchHistory.Length - 1; i > 0; i--)
            {
                swatchHistory[i] = swatchHistory[i - 1];
            }
        }
        
        swatchHistory[0] = color;
        
        UpdateSwatchVisuals();
    }
    
    private void OnSwatchClicked(int swatchIndex)
    {
        // Buttons past the list size still have listeners, so their indexes are rejected here.
        if (swatchIndex < 0 || swatchIndex >= swatchHistory.Length) return;
        
        HSV color = swatchHistory[swatchIndex];
        
        float hue = color.h / 360f;
        float saturation = color.s / 100f;
        float brightness = color.v / 100f;
        
        OnSwatchSelected?.Invoke(hue, saturation, brightness);
    }
    
    private void UpdateSwatchVisuals()
    {
        for (int i = 0; i < swatchButtonComps.Length; i++)
        {
            if (i < swatchHistory.Length)
            {
                HSV color = swatchHistory[i];
                
                Color rgbColor = Color.HSVToRGB(color.h / 360f, color.s / 100f, color.v / 100f);
                swatchButtonComps[i].swatchImage.color = rgbColor;
                swatchButtonComps[i].button.interactable = true;
            }
            else
            {
                swatchButtonComps[i].swatchImage.color = Color.clear;
                swatchButtonComps[i].button.interactable = false;
            }
        }
    }
    
    private bool AreColorsEqual(HSV color1, HSV color2)
    {
        // Each component may differ by less than half a unit on its stored scale, so small float
        // differences don't create duplicate swatches.
        return Mathf.Abs(color1.h - color2.h) < 0.5f &&
               Mathf.Abs(color1.s - color2.s) < 0.5f &&
               Mathf.Abs(color1.v - color2.v) < 0.5f;
    }
}
