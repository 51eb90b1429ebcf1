/*
 * Shows the player's progress from the current level's experience threshold toward the next one as
 * an image fill. Both thresholds are cached in fields and recomputed at start and on each
 * experience-changed event. The fill itself is re-read from the live experience points every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExperienceBarDisplay : MonoBehaviour
{
    [Header("UI Elements")]
    [SerializeField] private Image progressBar;

    private float currentLevelExperience;
    private float nextLevelExperience;

    private PlayerData playerData => GameManager.PlayerData;
    private GameConfigExperience experienceConfig => GameManager.GameConfigExperience;

    private void Start()
    {
        UpdateExperienceThresholds();
        UpdateProgressBar();

        playerData.OnExperiencePointsChanged += OnPlayerDataUpdated;
    }

    void Update()
    {
        UpdateProgressBar();
    }

    private void OnPlayerDataUpdated()
    {
        UpdateExperienceThresholds();
        UpdateProgressBar();
    }

    private void UpdateExperienceThresholds()
    {
        currentLevelExperience = GetExperienceForLevel(playerData.Level);
        nextLevelExperience = GetExperienceForLevel(playerData.Level + 1);
    }

    private void UpdateProgressBar()
    {
        // InverseLerp clamps to 0..1, so experience outside the cached band shows an empty or full
        // bar instead of overflowing.
        float normalizedValue = Mathf.InverseLerp(
            currentLevelExperience,
            nextLevelExperience,
            playerData.ExperiencePoints
        );

        progressBar.fillAmount = normalizedValue;
    }

    private float GetExperienceForLevel(int level)
    {
        if (level < 1) level = 1;
        if (level == 1) return 0;

        float totalExperience = 0f;
        // Sums BaseExperience × LevelGrowthRate^i for i from 0 to level−2, so with a base of 100
        // and a rate of 1.5, level 3 needs 100 + 150 = 250 in total; levels 1 and below need 0.
        for (int i = 0; i < level - 1; i++)
        {
            totalExperience += experienceConfig.BaseExperience * Mathf.Pow(experienceConfig.LevelGrowthRate, i);
        }
        return totalExperience;
    }

}
