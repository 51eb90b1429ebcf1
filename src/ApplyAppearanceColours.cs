/*
 * Sends the layer colours held by a CustomiseColour to its AppearanceManager for the active
 * appearance type and slot. Initialise must run first, and a null or empty colour array sends
 * nothing.
 */
using UnityEngine;

[System.Serializable]
public class ApplyAppearanceColours
{
    private CustomiseColour customiseColour;
    
    public void Initialise(CustomiseColour _customiseColour)
    {
        customiseColour = _customiseColour;
    }
    
    public void ApplyColours()
    {
        var appearanceManager = customiseColour.AppearanceManager;
        HSV[] appliedLayerColours = customiseColour.AppliedLayerColours;
        
        if (appliedLayerColours == null || appliedLayerColours.Length == 0)
            return;
        
        // The manager gets a new array, so it and CustomiseColour never share array slots.
        HSV[] coloursForActiveType = new HSV[appliedLayerColours.Length];
        System.Array.Copy(appliedLayerColours, coloursForActiveType, appliedLayerColours.Length);
        
        appearanceManager.UpdateColors(appearanceManager.ActiveAppearanceType, coloursForActiveType, appearanceManager.ActiveSlotIndex);
    }
}
