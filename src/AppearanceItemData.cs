/*
 * Defines a ScriptableObject asset for one appearance item, created from the editor's asset menu.
 * It holds the wrapped Appearance, unlock and demo flags, cost and icon, an optional linked item
 * and optional state overrides. Every field is private and serialized, and code outside reads it
 * only through getter properties.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AppearanceItem", menuName = "Scriptable Objects/AppearanceItem")]
public class AppearanceItemData : ScriptableObject
{
    [SerializeField] private Appearance appearance;
    [SerializeField] private bool isDefaultUnlocked;
    [SerializeField] private bool isDemoLocked;
    [SerializeField] private int cost;
    [SerializeField] private Sprite icon;

    // Linked appearance
    [Header("Linked Appearance")]
    [SerializeField] private bool hasLinkedAppearance = false;
    /// <summary>
    /// linkedName and linkedAppearanceItemData are returned as they are; the accessors do not check
    /// them against hasLinkedAppearance.
    /// </summary>
    [SerializeField] private string linkedName;
    [SerializeField] private AppearanceItemData linkedAppearanceItemData;

    // Appearance state overrides
    [Header("State Overrides")]
    [SerializeField] private bool hasStateOverrides = false;
    /// <summary>
    /// The StateOverrides accessor returns this same array, so a caller that changes its elements
    /// changes the asset's data.
    /// </summary>
    [SerializeField] private AppearanceStateOverride[] stateOverrides;
    
    // Public accessors
    public Appearance Appearance => appearance;
    public AppearanceType AppearanceType => appearance.type;
    /// <summary>
    /// This is the wrapped appearance's own name, not the asset's name.
    /// </summary>
    public string ItemName => appearance.name;
    public bool IsDefaultUnlocked => isDefaultUnlocked;
    public bool IsDemoLocked => isDemoLocked;
    public int Cost => cost;
    public Sprite Icon => icon;

    public bool HasLinkedAppearance => hasLinkedAppearance;
    public string LinkedName => linkedName;
    public AppearanceItemData LinkedAppearanceItemData => linkedAppearanceItemData;

    // Appearance state overrides accessors
    public bool HasStateOverrides => hasStateOverrides;
    public AppearanceStateOverride[] StateOverrides => stateOverrides;
}
