/*
 * Handles sponsor relationship upgrades using player data and config, and relays a change event
 * for the UI. Each query finds a relationship by name in PlayerData.SponsorRelationships.
 * TryUpgradeSponsor requires an unlocked sponsor below the maximum level and charges clicks at a
 * cost that grows exponentially with level and category index. ForceUpgradeSponsor skips the cost
 * and unlock checks. Both raise OnSponsorsUpdated, which also fires whenever the active stream
 * category changes.
 */
using System;
using UnityEngine;

public class SponsorManager : MonoBehaviour
{
    private PlayerData playerData => GameManager.PlayerData;

    private GameConfigSponsor sponsorConfig => GameManager.GameConfigSponsor;

    private StreamCategories streamCategories => GameManager.StreamCategories;

    public event Action OnSponsorsUpdated;

    private void Awake()
    {
        // GameManager.PlayerData must exist before this Awake runs. OnDestroy removes the handler
        // so a destroyed manager is not called.
        playerData.OnStreamCategoryChanged += NotifySponsorsUpdated;
    }

    private void OnDestroy()
    {
        playerData.OnStreamCategoryChanged -= NotifySponsorsUpdated;
    }

    public void NotifySponsorsUpdated()
    {
        OnSponsorsUpdated?.Invoke();
    }

    public bool TryUpgradeSponsor(string sponsorName)
    {
        // Get current sponsor relationship
        SponsorRelationship[] relationships =
            playerData.SponsorRelationships ?? Array.Empty<SponsorRelationship>();
        // Array.Find returns the default struct when no name matches.
        SponsorRelationship sponsor = Array.Find(
            relationships,
            r => r.name == sponsorName
        );

        // Sponsor not initialised
        if (sponsor.Equals(default(SponsorRelationship)))
        {
            // A missing entry arrives here as the default value, so there is nothing to upgrade.
            return false;
        }
        // Sponsor not unlocked
        if (sponsor.level == 0)
        {
            // The entry exists but is still locked at level 0.
            Debug.LogWarning(
                $"Sponsor {sponsorName} is not unlocked yet! Win their minigame first."
            );
            return false;
        }

        // Check if already at maximum level
        if (sponsor.level >= sponsorConfig.MaximumSponsorLevel)
        {
            Debug.LogWarning(
                $"Sponsor {sponsorName} is already at maximum level {sponsorConfig.MaximumSponsorLevel}"
            );
            return false;
        }

        // Calculate cost with exponential scaling per level and category multiplier
        int currentCategoryIndex = GetCurrentCategoryIndex();
        // The cost is based on the current level, before the upgrade.
        int cost = GetSponsorUpgradeCost(sponsor.level, currentCategoryIndex);

        // Progress is added only when SpendClicks reports success; otherwise no state changes
        // here.
        if (Currency.SpendClicks(cost))
        {
            // This passes 0.25 as the progress amount, matching ForceUpgradeSponsor's default.
            playerData.UpgradeSponsorRelationship(sponsorName, 0.25f);
            NotifySponsorsUpdated();
            return true;
        }

        return false;
    }

    public void ForceUpgradeSponsor(string sponsorName, float progressAmount = 0.25f)
    {
        // Get current sponsor relationship
        SponsorRelationship[] relationships =
            playerData.SponsorRelationships ?? Array.Empty<SponsorRelationship>();
        SponsorRelationship sponsor = Array.Find(
            relationships,
            r => r.name == sponsorName
        );

        // Check if sponsor exists and is at max level
        if (sponsor.Equals(default(SponsorRelationship)) == false)
        {
            if (sponsor.level >= sponsorConfig.MaximumSponsorLevel)
            {
                Debug.LogWarning(
                    $"Sponsor {sponsorName} is already at maximum level {sponsorConfig.MaximumSponsorLevel}"
                );
                return;
            }
        }

        // Unlike TryUpgradeSponsor, this runs with no click cost even when no entry exists or the
        // level is 0.
        playerData.UpgradeSponsorRelationship(sponsorName, progressAmount);
        NotifySponsorsUpdated();
    }

    public bool IsSponsorAtMaxLevel(string sponsorName)
    {
        SponsorRelationship[] relationships =
            playerData.SponsorRelationships ?? Array.Empty<SponsorRelationship>();
        SponsorRelationship sponsor = Array.Find(
            relationships,
            r => r.name == sponsorName
        );

        if (sponsor.Equals(default(SponsorRelationship)))
        {
            // An unknown sponsor is reported as not at maximum level.
            return false;
        }

        return sponsor.level >= sponsorConfig.MaximumSponsorLevel;
    }

    public int GetSponsorUpgradeCost(int currentLevel, int categoryIndex)
    {
        float categoryMultiplier = Mathf.Pow(
            sponsorConfig.SponsorCategoryCostGrowthRate,
            categoryIndex
        );

        // Worked example: base 100, category growth 2 at index 1 gives a multiplier of 2, and
        // growth 1.5 at level 3 gives 1.5² = 2.25. That makes 100 × 2 × 2.25 / 4 = 112.5, which
        // Mathf.RoundToInt rounds to 112. At level 1 the level factor is 1.
        int cost = Mathf.RoundToInt(
            (
                sponsorConfig.SponsorBaseCost
                * categoryMultiplier
                * Mathf.Pow(
                    sponsorConfig.SponsorCostGrowthRate,
                    currentLevel - 1
                )
            ) / 4f
        );

        return cost;
    }

    // Helper method to get the current category index
    public int GetCurrentCategoryIndex()
    {
        // FindIndex returns -1 when the active category is not listed; the clamp then falls back
        // to the first category's multiplier.
        return Mathf.Max(
            0,
            Array.FindIndex(
                streamCategories.Categories,
                c => c.Name == playerData.ActiveStreamCategory
            )
        );
    }
}
