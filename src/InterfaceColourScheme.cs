/*
 * Holds six interface colours as an asset and raises OnInterfaceApplied whenever ApplyInterface is
 * called, so subscribers such as InterfaceManager can reread the colours.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Interface Colour Scheme", menuName = "Scriptable Objects/InterfaceColourScheme")]
public class InterfaceColourScheme : ScriptableObject
{
    [SerializeField] private Color primaryColour;
    [SerializeField] private Color secondaryColour;
    [SerializeField] private Color accentColour;
    [SerializeField] private Color backgroundColour;
    [SerializeField] private Color foregroundColour;
    [SerializeField] private Color textColour;
    
    public event Action OnInterfaceApplied;
    
    public Color PrimaryColour => primaryColour;
    public Color SecondaryColour => secondaryColour;
    public Color AccentColour => accentColour;
    public Color BackgroundColour => backgroundColour;
    public Color ForegroundColour => foregroundColour;
    public Color TextColour => textColour;
    
    public void ApplyInterface()
    {
        OnInterfaceApplied?.Invoke();
    }
    
    /// <summary>
    /// OnValidate runs in the editor after an inspector change or an asset load, so every edit is
    /// pushed to subscribers at once.
    /// </summary>
    private void OnValidate()
    {
        ApplyInterface();
    }
}
