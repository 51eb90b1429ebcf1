/*
 * Gathers every settings group into one object that Unity can serialize. Each group is a private
 * field that the inspector fills and that a get-only property hands out. Code outside can
 * therefore read a group but can never reassign it.
 */
using UnityEngine;

/// <summary>
/// The whole game configuration held by the GameConfigData asset. Each group is read through
/// GameManager's static accessors.
/// </summary>
[System.Serializable]
public class GameConfig
{
    /// <summary>
    /// Unity stores these values in the asset under the field names. Renaming a field drops its
    /// saved value unless the field carries FormerlySerializedAs with the old name.
    /// </summary>
    [SerializeField] private bool isDemoVersion;
    [SerializeField] private GameConfigExperience experience;
    [SerializeField] private GameConfigViewers viewers;
    [SerializeField] private GameConfigBits bits;
    [SerializeField] private GameConfigEquipment equipment;
    [SerializeField] private GameConfigSponsor sponsor;
    [SerializeField] private GameConfigSponsorGame sponsorGame;
    [SerializeField] private GameConfigMinigameEquipmentBonuses minigameEquipmentBonuses;
    [SerializeField] private GameConfigPassiveEquipmentBonuses passiveEquipmentBonuses;
    [SerializeField] private GameConfigStreamCategory streamCategory;
    [SerializeField] private GameConfigBoost boost;
    [SerializeField] private GameConfigConversion conversion;
    [SerializeField] private GameConfigPreset preset;
    [SerializeField] private GameConfigMinigameDifficulties minigameDifficulties;
    
    /// <summary>
    /// The properties only return the fields. Unity's serializer creates an instance for each field
    /// of a Serializable class type, so the groups are filled once the asset loads. A GameConfig
    /// made with new in code leaves them null.
    /// </summary>
    public bool IsDemoVersion => isDemoVersion;
    public GameConfigExperience Experience => experience;
    public GameConfigViewers Viewers => viewers;
    public GameConfigBits Bits => bits;
    public GameConfigEquipment Equipment => equipment;
    public GameConfigSponsor Sponsor => sponsor;
    public GameConfigSponsorGame SponsorGame => sponsorGame;
    public GameConfigMinigameEquipmentBonuses MinigameEquipmentBonuses => minigameEquipmentBonuses;
    public GameConfigPassiveEquipmentBonuses PassiveEquipmentBonuses => passiveEquipmentBonuses;
    public GameConfigStreamCategory StreamCategory => streamCategory;
    public GameConfigBoost Boost => boost;
    public GameConfigConversion Conversion => conversion;
    public GameConfigPreset Preset => preset;
    public GameConfigMinigameDifficulties MinigameDifficulties => minigameDifficulties;
}
