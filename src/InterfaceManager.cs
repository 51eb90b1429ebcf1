/*
 * While enabled, subscribes to the assigned colour scheme's event and, each time it fires,
 * recolours every active GameObject carrying one of six configurable tags. For each match it sets
 * the Image and Text colour and the BetterButton normal colour, skipping whichever of those
 * components are absent. ExecuteAlways makes OnEnable and OnDisable run in edit mode too, so
 * scheme edits repaint the scene without entering play mode.
 */
using SwordSlashStudio.UI;
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
public class InterfaceManager : MonoBehaviour
{
    [SerializeField] private InterfaceColourScheme colourScheme;
    
    [SerializeField] private string primaryTag = "Primary";
    [SerializeField] private string secondaryTag = "Secondary";
    [SerializeField] private string accentTag = "Accent";
    [SerializeField] private string backgroundTag = "Background";
    [SerializeField] private string foregroundTag = "Foreground";
    [SerializeField] private string textTag = "Text";
    
    public void ApplyColourScheme()
    {
        // Needs colourScheme assigned when called directly, since its colours are read here
        // without a null check.
        ApplyColourToTag(primaryTag, colourScheme.PrimaryColour);
        ApplyColourToTag(secondaryTag, colourScheme.SecondaryColour);
        ApplyColourToTag(accentTag, colourScheme.AccentColour);
        ApplyColourToTag(backgroundTag, colourScheme.BackgroundColour);
        ApplyColourToTag(foregroundTag, colourScheme.ForegroundColour);
        ApplyColourToTag(textTag, colourScheme.TextColour);
    }
    
    private void OnEnable()
    {
        if (colourScheme != null)
        {
            colourScheme.OnInterfaceApplied += ApplyColourScheme;
        }
    }
    
    private void OnDisable()
    {
        if (colourScheme != null)
        {
            colourScheme.OnInterfaceApplied -= ApplyColourScheme;
        }
    }
    
    private void ApplyColourToTag(string tag, Color color)
    {
        // Finds only active objects, and each tag string must be defined in the project's tag list
        // or Unity throws.
        var objectsWithTag = GameObject.FindGameObjectsWithTag(tag);
        
        foreach (var obj in objectsWithTag)
        {
            var image = obj.GetComponent<Image>();
            var text = obj.GetComponent<Text>();
            var button = obj.GetComponent<BetterButton>();

            ApplyColour(image, color);
            ApplyColour(text, color);
            ApplyColour(button, color);
        }
    }
    
    private void ApplyColour(Image image, Color color)
    {
        if (image != null)
        {
            image.color = color;
        }
    }
    
    private void ApplyColour(Text text, Color color)
    {
        if (text != null)
        {
            text.color = color;
        }
    }
    
    private void ApplyColour(BetterButton button, Color color)
    {
        if (button != null)
        {
            // The block is read, edited and assigned back whole, so only the normal colour changes
            // and the other state colours keep their values.
            var colors = button.colors;
            colors.normalColor = color;
            button.colors = colors;
        }
    }
}
