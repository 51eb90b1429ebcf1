using System;
using UnityEngine;

/// <summary>
/// The stream's viewer count: BaseViewers grown by ViewersGrowthRate for each level past the first,
/// times the Viewbot multiplier while a Viewbot boost runs. Listeners hear of every recount.
/// </summary>
public class ViewerManager : MonoBehaviour
{
    [SerializeField] private BoostManager boostManager;

    private PlayerData playerData => GameManager.PlayerData;
    private GameConfigViewers viewersConfig => GameManager.GameConfigViewers;

    public long Viewers { get; private set; }

    public event Action<long> OnViewersUpdated;

    private void Start()
    {
        playerData.OnLevelChanged += RecalculateViewers;
        boostManager.OnBoostApplied += OnBoostChanged;
        boostManager.OnBoostExpired += OnBoostChanged;

        RecalculateViewers();
    }

    private void OnDestroy()
    {
        playerData.OnLevelChanged -= RecalculateViewers;
    }

    private void OnBoostChanged(Boost boost)
    {
        RecalculateViewers();
    }

    private void RecalculateViewers()
    {
        double viewers = Math.Round(viewersConfig.BaseViewers * Math.Pow(viewersConfig.ViewersGrowthRate, playerData.Level - 1));

        if (boostManager.HasActiveBoost(BoostType.Viewbot))
        {
            viewers *= GameManager.GameConfigBoost.ViewbotBoostMultiplier;
        }

        Viewers = (long)viewers;
        OnViewersUpdated?.Invoke(Viewers);
    }
}
