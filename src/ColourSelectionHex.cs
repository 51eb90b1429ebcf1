/*
 * Keeps a TextMeshPro input field in step with a colour written as '#rrggbb'. SetColor writes an
 * HSV colour into the field. User edits are filtered one character at a time and kept prefixed
 * with '#'. Once a full seven-character value is typed, or editing ends, the text is parsed and
 * reported as HSV through OnHexColorChanged. The isUpdatingField flag marks text changes made by
 * this class so that their change events are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

[System.Serializable]
public class ColourSelectionHex
{
    [SerializeField]
    private TMP_InputField hexInputField;
    
    private bool isUpdatingField = false;
    
    public UnityAction<float, float, float> OnHexColorChanged;
    
    public void Initialise()
    {
        if (hexInputField != null)
        {
            // Seven characters are the '#' plus six hex digits.
            hexInputField.characterLimit = 7;
            hexInputField.onValidateInput += ValidateInput;
            hexInputField.onValueChanged.AddListener(OnInputValueChanged);
            hexInputField.onEndEdit.AddListener(OnInputEndEdit);
            hexInputField.text = "#ffffff";
        }
    }
    
    private char ValidateInput(string text, int charIndex, char addedChar)
    {
        // At the first position a hex digit is kept, and OnInputValueChanged then puts '#' in
        // front; any other character there, '#' included, becomes '#'. Later positions accept only
        // hex digits, lower-cased, and returning '\0' makes TMP drop the character.
        if (charIndex == 0)
        {
            if (IsValidHexChar(addedChar))
            {
                return char.ToLower(addedChar);
            }
            else
            {
                return '#';
            }
        }
        else
        {
            if (IsValidHexChar(addedChar))
            {
                return char.ToLower(addedChar);
            }
            return '\0';
        }
    }
    
    public void SetColor(float hue, float saturation, float brightness)
    {
        if (isUpdatingField) return;
        
        // Example: hue 0, saturation 1, brightness 1 gives pure red, written as '#ff0000'.
        Color rgbColor = Color.HSVToRGB(hue, saturation, brightness);
        string hexString = ColorToHex(rgbColor);
        
        // Setting the text raises onValueChanged; the flag makes OnInputValueChanged ignore it, so
        // the colour isn't parsed and reported back.
        isUpdatingField = true;
        hexInputField.text = "#" + hexString;
        isUpdatingField = false;
    }
    
    private void OnInputValueChanged(string input)
    {
        if (isUpdatingField) return;
        
        // An emptied field is reset to '#' with the caret after it, so the prefix can't be
        // removed.
        if (string.IsNullOrEmpty(input))
        {
            isUpdatingField = true;
            hexInputField.text = "#";
            hexInputField.caretPosition = 1;
            isUpdatingField = false;
            return;
        }
        
        if (!input.StartsWith("#"))
        {
            isUpdatingField = true;
            hexInputField.text = "#" + input;
            hexInputField.caretPosition = hexInputField.text.Length;
            isUpdatingField = false;
            return;
        }
        
        // Shorter values are left alone while typing and are only checked when editing ends.
        if (input.Length == 7)
        {
            TryApplyHexColor(input);
        }
    }
    
    private void OnInputEndEdit(string input)
    {
        if (isUpdatingField) return;
        
        TryApplyHexColor(input);
    }
    
    private void TryApplyHexColor(string input)
    {
        if (TryParseHex(input, out Color color))
        {
            Color.RGBToHSV(color, out float h, out float s, out float v);
            
            OnHexColorChanged?.Invoke(h, s, v);
        }
        else
        {
            // Partial input such as '#ab' reaches here from end-edit; it only logs a warning and
            // reports nothing.
            Debug.LogWarning($"[Hex] Failed to parse hex: '{input}', length: {input.Length}");
        }
    }
    
    private string CleanHexInput(string input)
    {
        if (string.IsNullOrEmpty(input)) return "#";
        
        string cleaned = "";
        
        if (!input.StartsWith("#"))
        {
            cleaned = "#";
        }
        else
        {
            cleaned = "#";
            input = input.Substring(1);
        }
        
        foreach (char c in input)
        {
            if (IsValidHexChar(c))
            {
                cleaned += char.ToLower(c);
            }
        }
        
        if (cleaned.Length > 7)
        {
            cleaned = cleaned.Substring(0, 7);
        }
        
        return cleaned;
    }
    
    private bool IsValidHexChar(char c)
    {
        return (c >= '0' && c <= '9') || 
               (c >= 'a' && c <= 'f') || 
               (c >= 'A' && c <= 'F');
    }
    
    private bool TryParseHex(string hex, out Color color)
    {
        color = Color.white;
        
        if (hex.StartsWith("#"))
        {
            hex = hex.Substring(1);
        }
        
        // Only six digits pass, which rules out the shorter and longer forms and the colour names
        // that TryParseHtmlString also accepts.
        if (hex.Length != 6)
        {
            return false;
        }
        
        if (ColorUtility.TryParseHtmlString("#" + hex, out color))
        {
            return true;
        }
        
        return false;
    }
    
    private string ColorToHex(Color color)
    {
        // Each channel is scaled to 0–255 and rounded; for example 0.2 becomes 51, printed as
        // '33'.
        int r = Mathf.RoundToInt(color.r * 255f);
        int g = Mathf.RoundToInt(color.g * 255f);
        int b = Mathf.RoundToInt(color.b * 255f);
        return $"{r:x2}{g:x2}{b:x2}";
    }
}
