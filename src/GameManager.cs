/*
 * Keeps a single persistent instance holding inspector-assigned references to the player data, the
 * config asset and the stream categories, and exposes them through static properties. Awake
 * registers the first instance and destroys any later copy, and the survivor is kept across scene
 * loads. The static accessors dereference Instance and the config asset on every call, so they
 * need a GameManager whose Awake has run and whose gameConfigData is assigned; otherwise they
 * throw NullReferenceException.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }  // Singleton instance
    [SerializeField] private PlayerData playerData;       // Cached player data
    [SerializeField] private GameConfigData gameConfigData;  // Cached game config
    [SerializeField] private StreamCategories streamCategories;  // Available stream categories
    
    // Convenient static accessors
    public static GameConfig GameConfig => Instance.gameConfigData.GameConfig;
    public static GameConfigExperience GameConfigExperience => Instance.gameConfigData.GameConfig.Experience;
    public static GameConfigViewers GameConfigViewers => Instance.gameConfigData.GameConfig.Viewers;
    public static GameConfigBits GameConfigBits => Instance.gameConfigData.GameConfig.Bits;
    public static GameConfigEquipment GameConfigEquipment => Instance.gameConfigData.GameConfig.Equipment;
    public static GameConfigSponsor GameConfigSponsor => Instance.gameConfigData.GameConfig.Sponsor;
    public static GameConfigSponsorGame GameConfigSponsorGame => Instance.gameConfigData.GameConfig.SponsorGame;
    public static GameConfigMinigameEquipmentBonuses GameConfigMinigameEquipmentBonuses => Instance.gameConfigData.GameConfig.MinigameEquipmentBonuses;
    public static GameConfigPassiveEquipmentBonuses GameConfigPassiveEquipmentBonuses => Instance.gameConfigData.GameConfig.PassiveEquipmentBonuses;
    public static GameConfigStreamCategory GameConfigStreamCategory => Instance.gameConfigData.GameConfig.StreamCategory;
    public static GameConfigBoost GameConfigBoost => Instance.gameConfigData.GameConfig.Boost;
    public static GameConfigConversion GameConfigConversion => Instance.gameConfigData.GameConfig.Conversion;
    public static GameConfigPreset GameConfigPreset => Instance.gameConfigData.GameConfig.Preset;
    public static GameConfigMinigameDifficulties GameConfigMinigameDifficulties => Instance.gameConfigData.GameConfig.MinigameDifficulties;
    public static bool IsDemoVersion => Instance.gameConfigData.GameConfig.IsDemoVersion;
    
    public static PlayerData PlayerData => Instance.playerData;
    public static StreamCategories StreamCategories => Instance.streamCategories;
    
    
    private void Awake()
    {
        // Singleton pattern
        if (Instance != null && Instance != this)
        {
            // The whole duplicate GameObject is destroyed, not just this component, and the return
            // keeps it from replacing Instance.
            Destroy(gameObject);
            return;
        }
        
        Instance = this;
        // DontDestroyOnLoad only works on a root GameObject, so this object must not be parented.
        DontDestroyOnLoad(gameObject);
    }
    
    public void ExitGame()
    {
        // Application.Quit has no effect in editor play mode; it only closes a built player.
        Application.Quit();
    }
}
