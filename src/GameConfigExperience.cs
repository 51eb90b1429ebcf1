using UnityEngine;

[System.Serializable]
public class GameConfigExperience
{
    /// <summary>
    /// Experience needed for a level is BaseExperience * LevelGrowthRate^i summed over the levels
    /// before it. The gain per second is ExperienceGainRate plus the equipment and sponsor terms.
    /// </summary>
    [SerializeField] private float baseExperience;
    [SerializeField] private float levelGrowthRate;
    [SerializeField] private float experienceGainRate;
    [SerializeField] private float experiencePerEquipment;
    [SerializeField] private float experiencePerSponsor;
    [SerializeField] private int demoMaxLevel;
    
    public float BaseExperience => baseExperience;
    public float LevelGrowthRate => levelGrowthRate;
    public float ExperienceGainRate => experienceGainRate;
    public float ExperiencePerEquipment => experiencePerEquipment;
    public float ExperiencePerSponsor => experiencePerSponsor;
    public int DemoMaxLevel => demoMaxLevel;
}
