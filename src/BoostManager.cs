using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Manages boost application, timing, and active boost state.
/// Uses PlayerData as single source of truth.
/// </summary>
public class BoostManager : MonoBehaviour
{
    /// <summary>
    /// Backs HasActiveBoost. A type never applied reads as inactive.
    /// </summary>
    private Dictionary<BoostType, bool> activeBoostCache = new Dictionary<BoostType, bool>();

    public event UnityAction<Boost> OnBoostApplied;
    public event UnityAction<Boost> OnBoostExpired;

    private PlayerData playerData => GameManager.PlayerData;
    private GameConfigBoost gameConfigBoost => GameManager.GameConfigBoost;

    /// <summary>
    /// Check if a specific boost type is currently active.
    /// </summary>
    public bool HasActiveBoost(BoostType boostType)
    {
        return activeBoostCache.TryGetValue(boostType, out bool isActive) && isActive;
    }

    private void Start()
    {
        LoadBoosts();
    }

    private void LoadBoosts()
    {
        // Must be non-null, empty when there are no boosts. Loaded boosts need the same expiry
        // handler as new ones in ApplyBoost.
        Boost[] activeBoosts = playerData.ActiveBoosts;

        foreach (Boost boost in activeBoosts)
        {
            boost.OnBoostExpired += () => BoostExpired(boost);

            // Cache the boost state
            activeBoostCache[boost.type] = true;

            // Notify listeners (e.g., ViewerManager to recalculate)
            OnBoostApplied?.Invoke(boost);
        }
    }

    public void ApplyBoost(BoostType boostType)
    {
        Debug.Log($"Applying boost: {boostType}");

        // Get duration from config
        float duration = GetBoostDuration(boostType);

        // Create boost instance with correct duration
        Boost boost = new Boost(boostType, duration);
        playerData.AddBoost(boost);

        boost.OnBoostExpired += () => BoostExpired(boost);

        // Cache the boost state
        activeBoostCache[boostType] = true;

        // Notify listeners
        OnBoostApplied?.Invoke(boost);
    }

    /// <summary>
    /// Get the configured duration for a specific boost type.
    /// </summary>
    private float GetBoostDuration(BoostType boostType)
    {
        switch (boostType)
        {
            case BoostType.Overclock:
                return gameConfigBoost.OverclockBoostDuration;

            case BoostType.Viewbot:
                return gameConfigBoost.ViewbotBoostDuration;

            case BoostType.Agent:
                return gameConfigBoost.AgentBoostDuration;

            default:
                return 0f;
        }
    }

    private void BoostExpired(Boost boost)
    {
        // Update cache
        activeBoostCache[boost.type] = false;

        // Notify listeners BEFORE removing (so they can react to the expiration)
        OnBoostExpired?.Invoke(boost);

        // Remove from PlayerData AFTER notifying listeners
        playerData.RemoveBoost(boost.type);
    }
}
