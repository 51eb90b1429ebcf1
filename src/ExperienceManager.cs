using UnityEngine;

public class ExperienceManager : MonoBehaviour
{
    [Header("Editor Settings")]
    [SerializeField] private int editorTickSpeed = 1;

    private float equipmentExperienceSum;
    private float sponsorExperienceSum;

    private float nextLevelExperience;

    private PlayerData playerData => GameManager.PlayerData;
    private GameConfigExperience experienceConfig => GameManager.GameConfigExperience;
    private GameConfigPassiveEquipmentBonuses passiveEquipmentConfig => GameManager.GameConfigPassiveEquipmentBonuses;


    private void Start()
    {
        InitiateGameData();
        playerData.OnUpdateData += InitiateGameData;
    }

    private void InitiateGameData()
    {
        CalculateEquipmentSum();
        CalculateSponsorSum();
        CalculateExperience();
    }

    void Update()
    {
        AddPassiveExperience();
        CheckLevelUp();
    }

    private void CalculateEquipmentSum()
    {
        float sum = 0f;
        sum += playerData.MonitorLevel;
        sum += playerData.KeyboardLevel;
        sum += playerData.MouseLevel;
        sum += playerData.MicrophoneLevel;
        sum += playerData.HeadsetLevel;
        sum += playerData.CameraLevel;

        equipmentExperienceSum = sum * experienceConfig.ExperiencePerEquipment;
    }

    private void CalculateSponsorSum()
    {
        // only positive sponsors count.
        float sum = 0f;
        foreach (var relationship in playerData.SponsorRelationships)
        {
            if (relationship.level >= 1)
            {
                sum += relationship.level;
            }
        }

        sponsorExperienceSum = sum * experienceConfig.ExperiencePerSponsor;
    }

    private void CalculateExperience()
    {
        nextLevelExperience = GetExperienceForLevel(playerData.Level + 1);
    }

    private void AddPassiveExperience()
    {
        if (GameManager.IsDemoVersion)
        {
            if (playerData.Level >= experienceConfig.DemoMaxLevel)
            {
                return;
            }
        }

        float tickrateOverride = 1;
        #if UNITY_EDITOR
        tickrateOverride = editorTickSpeed;
        #endif

        float gainRateBonus = experienceConfig.ExperienceGainRate;

        gainRateBonus += equipmentExperienceSum;
        gainRateBonus += sponsorExperienceSum;

        float headsetBonus = playerData.HeadsetLevel * passiveEquipmentConfig.HeadsetExperienceBonus;
        gainRateBonus += headsetBonus;

        gainRateBonus *= Time.deltaTime * tickrateOverride;


        var experiencePoints = playerData.ExperiencePoints;
        experiencePoints += gainRateBonus;

        playerData.SetExperiencePoints(experiencePoints);
    }

    private void CheckLevelUp()
    {
        if (playerData.ExperiencePoints >= nextLevelExperience)
        {
            LevelUp();
        }
    }

    private void LevelUp()
    {
        int newLevel = playerData.Level;
        newLevel++;

        if (GameManager.IsDemoVersion)
        {
            if (newLevel > experienceConfig.DemoMaxLevel)
            {
                return;
            }
        }


        playerData.SetLevel(newLevel);

        nextLevelExperience = GetExperienceForLevel(newLevel + 1);
    }



    public float GetExperienceForLevel(int level)
    {
        // [DEPENDENCY] This logic is dependent on GameConfig.BaseExperience.
        // Do not lose context if refactoring out.
        if (level < 1) level = 1;
        if (level == 1) return 0;

        float totalExperience = 0f;
        for (int i = 0; i < level - 1; i++)
        {
            totalExperience += experienceConfig.BaseExperience * Mathf.Pow(experienceConfig.LevelGrowthRate, i);
        }
        return totalExperience;
    }
}
