/*
 * Picks one sponsor at random from the active stream category and stores its name and icon. The
 * game and reward code read these until the next selection. A missing category name or an empty
 * sponsor list stores "Unknown Sponsor" with a null icon, so later name lookups use that
 * placeholder.
 */
using UnityEngine;

public class SponsorSelector
{
    public string CurrentSponsorName { get; private set; }
    public Sprite CurrentSponsorIcon { get; private set; }

    private PlayerData playerData => GameManager.PlayerData;

    private StreamCategories streamCategories => GameManager.StreamCategories;

    public void SelectRandomSponsor()
    {
        string activeCategoryName = playerData.ActiveStreamCategory;

        if (string.IsNullOrEmpty(activeCategoryName))
        {
            Debug.LogWarning("No active stream category set");
            CurrentSponsorName = "Unknown Sponsor";
            CurrentSponsorIcon = null;
            return;
        }

        // The category is matched by exact name against the configured stream categories.
        StreamCategory activeCategory = System.Array.Find(
            streamCategories.Categories,
            c => c.Name == activeCategoryName
        );

        if (activeCategory.Sponsors == null || activeCategory.Sponsors.Length == 0)
        {
            Debug.LogWarning(
                $"No sponsors found in category {activeCategoryName}"
            );
            CurrentSponsorName = "Unknown Sponsor";
            CurrentSponsorIcon = null;
            return;
        }

        // Select random sponsor from current category
        Sponsor randomSponsor = activeCategory.Sponsors[
            Random.Range(0, activeCategory.Sponsors.Length)
        ];

        // The integer overload of Random.Range excludes the maximum, so the index falls in 0 to
        // Length - 1.
        CurrentSponsorName = randomSponsor.Name;
        CurrentSponsorIcon = randomSponsor.Icon;
    }
}
