using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Simple shop manager that always uses runtime data
/// No fallbacks, no complexity - just runtime data access
/// </summary>
public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in the inspector and exposed read-only. ShopEquipment reads player data through
    /// this property.
    /// </summary>
    [SerializeField] private PlayerData playerData;
    [SerializeField] private GameConfigData gameConfigData;
    
    /// <summary>
    /// Get the player data instance
    /// </summary>
    public PlayerData PlayerData => playerData;
    
    /// <summary>
    /// Get the game config data instance
    /// </summary>
    public GameConfigData GameConfigData => gameConfigData;
}
