/*
 * Binds each configured mode button so that selecting it makes its type and slot the
 * AppearanceManager's current editing target. Initialise both stores the manager and binds the
 * buttons, so the buttons do nothing until it has run.
 */
using LanvoNor.UI;
using System;
using UnityEngine;

[Serializable]
public class ApplyAppearanceMode
{
    [SerializeField] private AppearanceModeData[] appearanceMenus;
    
    private AppearanceManager appearanceManager;
    
    public void Initialise(AppearanceManager _appearanceManager)
    {
        appearanceManager = _appearanceManager;
        AssignModeEvents();
    }
    
    private void AssignModeEvents()
    {
        foreach (AppearanceModeData modeData in appearanceMenus)
        {
            AppearanceType type = modeData.appearanceType;
            // Type and slot are copied into locals in the loop body, so each lambda keeps its own
            // pair.
            int slotIndex = modeData.slotIndex; // Capture slotIndex
            modeData.button.BindOnSelect(() => OnModeActivated(type, slotIndex));
        }
    }
    
    private void OnModeActivated(AppearanceType appearanceType, int slotIndex)
    {
        appearanceManager.SetActiveAppearanceType(appearanceType, slotIndex);
    }
    
    [Serializable]
    private struct AppearanceModeData
    {
         public BetterButton button;
         public AppearanceType appearanceType;
         public int slotIndex;
    }
}
