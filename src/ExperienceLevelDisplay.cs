using TMPro;
using UnityEngine;

public class ExperienceLevelDisplay : MonoBehaviour
{
    [Header("UI Elements")]
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private GameObject levelCapText;

    private PlayerData playerData => GameManager.PlayerData;
    private GameConfigExperience experienceConfig => GameManager.GameConfigExperience;

    private void Start()
    {
        UpdateLevelDisplay();

        // Refreshes on level changes and on full data reloads.
        playerData.OnLevelChanged += UpdateLevelDisplay;
        playerData.OnUpdateData += UpdateLevelDisplay;
    }

    private void UpdateLevelDisplay()
    {
        levelText.text = $"Lv. {playerData.Level}";

        // Outside the demo the cap notice is always hidden. In the demo it is shown while the level
        // is at or above DemoMaxLevel.
        if (GameManager.IsDemoVersion == false)
        {
            levelCapText.SetActive(false);
            return;
        }

        if (playerData.Level >= experienceConfig.DemoMaxLevel)
        {
            levelCapText.SetActive(true);
        }
        else
        {
            levelCapText.SetActive(false);
        }
    }
}
