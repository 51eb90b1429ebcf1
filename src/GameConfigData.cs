/*
 * Declares the game's tuning values as small serializable structs, each grouping one area of
 * settings, plus a ScriptableObject asset that stores a single GameConfig. Every struct keeps its
 * values in private serialized fields and exposes them only through get-only properties, so values
 * can be set in the inspector or in saved asset data while code can only read them. GameManager
 * reaches these structs through its static accessors, which go through the GameConfigData asset on
 * every call.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Serializable lets Unity store this struct inline inside the asset and draw its fields in the
/// inspector; without it these values would be neither saved nor shown.
/// </summary>
[System.Serializable]
public struct GameConfigBits
{
    /// <summary>
    /// Private serialized fields stay editable in the inspector while code sees only the read-only
    /// properties below; renaming a field loses the value already stored under the old name in
    /// existing assets.
    /// </summary>
    [SerializeField] private float baseBits;
    [SerializeField] private float bitsGrowthRate;
    [SerializeField] private float sponsorBaseBits;
    [SerializeField] private float sponsorBitsGrowthRate;
    [SerializeField] private float equipmentBaseBits;
    [SerializeField] private float equipmentBitsGrowthRate;
    [SerializeField] private float basePassiveBits;
    [SerializeField] private float baseBitsUpdateInterval;
    
    /// <summary>
    /// No constructor or setter is declared, so outside serialized data every value here stays at
    /// its default of zero.
    /// </summary>
    public float BaseBits => baseBits;
    public float BitsGrowthRate => bitsGrowthRate;
    public float SponsorBaseBits => sponsorBaseBits;
    public float SponsorBitsGrowthRate => sponsorBitsGrowthRate;
    public float EquipmentBaseBits => equipmentBaseBits;
    public float EquipmentBitsGrowthRate => equipmentBitsGrowthRate;
    public float BasePassiveBits => basePassiveBits;
    public float BaseBitsUpdateInterval => baseBitsUpdateInterval;
}

[System.Serializable]
public struct GameConfigEquipment
{
    /// <summary>
    /// Cost and level cap are ints, so the inspector accepts whole numbers only, while the growth
    /// rate is a float.
    /// </summary>
    [SerializeField] private int equipmentBaseCost;
    [SerializeField] private float equipmentCostGrowthRate;
    [SerializeField] private int maximumEquipmentLevel;
    
    public int EquipmentBaseCost => equipmentBaseCost;
    public float EquipmentCostGrowthRate => equipmentCostGrowthRate;
    public int MaximumEquipmentLevel => maximumEquipmentLevel;
}

[System.Serializable]
public struct GameConfigSponsor
{
    [SerializeField] private int sponsorBaseCost;
    [SerializeField] private float sponsorCategoryCostGrowthRate;
    [SerializeField] private float sponsorCostGrowthRate;
    [SerializeField] private int maximumSponsorLevel;
    
    public int SponsorBaseCost => sponsorBaseCost;
    public float SponsorCategoryCostGrowthRate => sponsorCategoryCostGrowthRate;
    public float SponsorCostGrowthRate => sponsorCostGrowthRate;
    public int MaximumSponsorLevel => maximumSponsorLevel;
}

[System.Serializable]
public struct GameConfigSponsorGame
{
    /// <summary>
    /// Range only limits the inspector slider to 0..1; a value written into the asset by other
    /// means is not clamped when loaded.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float gameChance;
    [SerializeField] private float minimumSecondsBetweenGames;
    [SerializeField] private float maximumSecondsBetweenGames;
    
    [Header("Reward System")]
    [SerializeField] private bool usePassiveBasedRewards;
    
    [Header("Fixed Reward System (Legacy)")]
    [SerializeField] private int baseRewardBits;
    [SerializeField] private int baseRewardClicks;
    [SerializeField] private float sponsorLevelRewardBonus;
    
    [Header("Passive-Based Reward System")]
    [SerializeField] private float minutesOfPassiveBits;
    [SerializeField] private float minutesOfPassiveClicks;
    
    public float GameChance => gameChance;
    public float MinimumSecondsBetweenGames => minimumSecondsBetweenGames;
    public float MaximumSecondsBetweenGames => maximumSecondsBetweenGames;
    public int BaseRewardBits => baseRewardBits;
    public int BaseRewardClicks => baseRewardClicks;
    public float SponsorLevelRewardBonus => sponsorLevelRewardBonus;
    public bool UsePassiveBasedRewards => usePassiveBasedRewards;
    public float MinutesOfPassiveBits => minutesOfPassiveBits;
    public float MinutesOfPassiveClicks => minutesOfPassiveClicks;
}

[System.Serializable]
public struct GameConfigMinigameEquipmentBonuses
{
    /// <summary>
    /// Also limited to 0..1 by the inspector slider only; the int cap below is a separate field
    /// with no range attribute.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float monitorAdditionalTargetsPerLevel;
    [SerializeField] private int monitorMaxAdditionalTargets;
    [SerializeField] private float mouseBonusTargetPointsPerLevels;
    [SerializeField] private float keyboardBonusPassivePointsPerLevel;
    [SerializeField] private float microphoneBonusGametimePerLevel;
    [SerializeField] private float headsetBonusTargetSizePerLevel;
    [SerializeField] private float cameraBonusGameChancePerLevel;
    
    public float MonitorAdditionalTargetsPerLevel => monitorAdditionalTargetsPerLevel;
    public int MonitorMaxAdditionalTargets => monitorMaxAdditionalTargets;
    public float MouseBonusTargetPointsPerLevels => mouseBonusTargetPointsPerLevels;
    public float KeyboardBonusPassivePointsPerLevel => keyboardBonusPassivePointsPerLevel;
    public float MicrophoneBonusGametimePerLevel => microphoneBonusGametimePerLevel;
    public float HeadsetBonusTargetSizePerLevel => headsetBonusTargetSizePerLevel;
    public float CameraBonusGameChancePerLevel => cameraBonusGameChancePerLevel;
}

[System.Serializable]
public struct GameConfigPassiveEquipmentBonuses
{
    /// <summary>
    /// One float per equipment piece, the same six pieces named in
    /// GameConfigMinigameEquipmentBonuses; the two structs are kept apart, so a piece holds
    /// separate passive and minigame values.
    /// </summary>
    [SerializeField] private float monitorPassiveBitsBonus;
    [SerializeField] private float mouseClicksBonus;
    [SerializeField] private float keyboardClicksConversionBonus;
    [SerializeField] private float microphoneBitsGenerationBonus;
    [SerializeField] private float headsetExperienceBonus;
    [SerializeField] private float cameraPassiveSponsorBitsBonus;
    
    public float MonitorPassiveBitsBonus => monitorPassiveBitsBonus;
    public float MouseClicksBonus => mouseClicksBonus;
    public float KeyboardClicksConversionBonus => keyboardClicksConversionBonus;
    public float MicrophoneBitsGenerationBonus => microphoneBitsGenerationBonus;
    public float HeadsetExperienceBonus => headsetExperienceBonus;
    public float CameraPassiveSponsorBitsBonus => cameraPassiveSponsorBitsBonus;
}

[System.Serializable]
public struct GameConfigStreamCategory
{
    [SerializeField] private int categoryBaseCost;
    [SerializeField] private float categoryCostGrowthRate;
    
    public int CategoryBaseCost => categoryBaseCost;
    public float CategoryCostGrowthRate => categoryCostGrowthRate;
}

[System.Serializable]
public struct GameConfigBoost
{
    /// <summary>
    /// Each of the three boosts has a cost, a duration and a multiplier; fields are grouped by kind
    /// rather than by boost, so adding a boost means one new field in each group plus matching
    /// properties.
    /// </summary>
    [SerializeField] private int overclockBoostCost;
    [SerializeField] private int viewbotBoostCost;
    [SerializeField] private int agentBoostCost;
    [SerializeField] private float overclockBoostDuration;
    [SerializeField] private float viewbotBoostDuration;
    [SerializeField] private float agentBoostDuration;
    [SerializeField] private float overclockBoostMultiplier;
    [SerializeField] private float viewbotBoostMultiplier;
    [SerializeField] private float agentBoostMultiplier;
    
    public int OverclockBoostCost => overclockBoostCost;
    public int ViewbotBoostCost => viewbotBoostCost;
    public int AgentBoostCost => agentBoostCost;
    public float OverclockBoostDuration => overclockBoostDuration;
    public float ViewbotBoostDuration => viewbotBoostDuration;
    public float AgentBoostDuration => agentBoostDuration;
    public float OverclockBoostMultiplier => overclockBoostMultiplier;
    public float ViewbotBoostMultiplier => viewbotBoostMultiplier;
    public float AgentBoostMultiplier => agentBoostMultiplier;
}

[System.Serializable]
public struct GameConfigConversion
{
    /// <summary>
    /// Tooltip text shows when hovering the field in the inspector and has no effect on stored
    /// data.
    /// </summary>
    [Header("Exchange Rate")]
    [Tooltip("How many clicks 1 bit is worth (e.g., 10 = 1 bit → 10 clicks)")]
    [SerializeField] private float bitsToClicksExchangeRate;
    
    [Header("Conversion Amount Scaling")]
    [Tooltip("Minimum conversion amount at level 1 (in bits)")]
    [SerializeField] private float minConversionAmount;
    [Tooltip("Maximum conversion amount at max player level (in bits)")]
    [SerializeField] private float maxConversionAmount;
    [Tooltip("Max player level for scaling calculations")]
    [SerializeField] private int maxPlayerLevelForScaling;
    
    public float BitsToClicksExchangeRate => bitsToClicksExchangeRate;
    public float MinConversionAmount => minConversionAmount;
    public float MaxConversionAmount => maxConversionAmount;
    public int MaxPlayerLevelForScaling => maxPlayerLevelForScaling;
}

[System.Serializable]
public struct GameConfigPreset
{
    [Tooltip("Maximum number of appearance presets a player can save")]
    [SerializeField] private int maxPresets;
    
    public int MaxPresets => maxPresets;
}

[System.Serializable]
public struct GameConfigMinigameBase
{
    /// <summary>
    /// Values shared by every tier; per-tier data is limited to the two fields of
    /// GameConfigMinigameDifficulty, so everything else lives once here.
    /// </summary>
    [SerializeField] private float targetSpawnInterval;
    [SerializeField] private float pointsPerTarget;
    [SerializeField] private float pointsPerSecond;
    [SerializeField] private float targetLifetime;
    [SerializeField] private float targetSize;
    
    public float TargetSpawnInterval => targetSpawnInterval;
    public float PointsPerTarget => pointsPerTarget;
    public float PointsPerSecond => pointsPerSecond;
    public float TargetLifetime => targetLifetime;
    public float TargetSize => targetSize;
}

[System.Serializable]
public struct GameConfigMinigameDifficulty
{
    [SerializeField] private float gameDuration;
    [SerializeField] private float pointsGoal;
    
    public float GameDuration => gameDuration;
    public float PointsGoal => pointsGoal;
}

[System.Serializable]
public struct GameConfigMinigameDifficulties
{
    /// <summary>
    /// The field is named baseSettings while the property is Base; assets store the value under the
    /// field name, so that is the name that must stay stable.
    /// </summary>
    [SerializeField] private GameConfigMinigameBase baseSettings;
    /// <summary>
    /// The four tiers are separate fields of the same struct type, each edited on its own in the
    /// inspector.
    /// </summary>
    [SerializeField] private GameConfigMinigameDifficulty easy;
    [SerializeField] private GameConfigMinigameDifficulty medium;
    [SerializeField] private GameConfigMinigameDifficulty hard;
    [SerializeField] private GameConfigMinigameDifficulty extreme;
    
    public GameConfigMinigameBase Base => baseSettings;
    public GameConfigMinigameDifficulty Easy => easy;
    public GameConfigMinigameDifficulty Medium => medium;
    public GameConfigMinigameDifficulty Hard => hard;
    public GameConfigMinigameDifficulty Extreme => extreme;
}

/// <summary>
/// CreateAssetMenu adds an entry under Assets &gt; Create &gt; Scriptable Objects, so a designer
/// can make a config asset with the default file name GameConfigData.
/// </summary>
[CreateAssetMenu(fileName = "GameConfigData", menuName = "Scriptable Objects/GameConfigData")]
public class GameConfigData : ScriptableObject
{
    /// <summary>
    /// All settings sit under this one serialized field; GameManager reads it through the
    /// GameConfig property for its static accessors.
    /// </summary>
    [SerializeField] private GameConfig gameConfig;
    
    public GameConfig GameConfig => gameConfig;
}
