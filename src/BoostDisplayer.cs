using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays boost icons and progress circles above the progress bar.
/// Shows countdown timers using radial fill for active boosts.
/// Tooltips show boost type, remaining time, and effect description.
/// </summary>
public class BoostDisplayer : MonoBehaviour
{
    [SerializeField]
    private BoostManager boostManager;

    [System.Serializable]
    private struct BoostDisplayInfo
    {
        public BoostType BoostType;
        public GameObject obj;
        public Tooltip tooltip;
        public Image progressBar;
    }

    [SerializeField]
    private BoostDisplayInfo[] boostDisplayInfos = new BoostDisplayInfo[3];

    private GameConfigBoost GameConfigBoost => GameManager.GameConfigBoost;

    private void Awake()
    {
        // Subscribe to boost events
        boostManager.OnBoostApplied += OnAddBoost;

        UpdateBoostDisplays();

    }

    private void UpdateBoostDisplays()
    {
        BoostType[] types = { BoostType.Overclock, BoostType.Viewbot, BoostType.Agent };
    }

    private void OnAddBoost(Boost boost)
    {
        StartCoroutine(BoostProgressDisplay(boost));
    }

    IEnumerator BoostProgressDisplay(Boost boost)
    {
        BoostType boostType = boost.type;

        // Get info for this boost
        var boostInfo = Array.Find(boostDisplayInfos, info => info.BoostType == boostType);

        // Show icon
        boostInfo.obj.SetActive(true);

        // Tooltip title and effect description (remaining time is added in the loop)
        string title = $"{boostType.ToString()} Boost";
        string effectDescription = GetBoostEffectDescription(boostType);

        while (boost.IsActive())
        {
            // Update radial progress
            boostInfo.progressBar.fillAmount = 1 - boost.GetProgress();

            // Update tooltip with current remaining seconds (1 decimal place)
            string content = $"{effectDescription}\n{boost.remainingDuration:F1} seconds remaining";
            boostInfo.tooltip.SetTooltipContent(title, content);

            // Refreshes once per frame. The coroutine stops if this GameObject is deactivated.
            yield return null;
        }

        // Hide icon
        boostInfo.obj.SetActive(false);

        yield return null;
    }

    private string GetBoostEffectDescription(BoostType boostType)
    {
        switch (boostType)
        {
            case BoostType.Viewbot:
                float viewbotMultiplier = GameConfigBoost.ViewbotBoostMultiplier;
                return $"Viewer passive income ×{viewbotMultiplier:F1}";

            case BoostType.Agent:
                float agentMultiplier = GameConfigBoost.AgentBoostMultiplier;
                return $"Sponsor passive income ×{agentMultiplier:F1}";

            case BoostType.Overclock:
                float overclockMultiplier = GameConfigBoost.OverclockBoostMultiplier;
                return $"Equipment passive income ×{overclockMultiplier:F1}";

            default:
                return "";
        }
    }
}
