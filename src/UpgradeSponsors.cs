/*
 * Fills the sponsor upgrade panel for the active stream category. Each slot shows a sponsor as
 * upgradable with a cost, as complete at max level, or disabled when unused. The display is
 * rebuilt whenever SponsorManager reports a change. Each slot's button gets one press handler at
 * Start. A press maps the slot back to a sponsor name by repeating the order used to fill slots,
 * then asks SponsorManager to upgrade that sponsor.
 */
using System.Diagnostics;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

public class UpgradeSponsors : MonoBehaviour
{
    [SerializeField] private SponsorManager sponsorManager;

    [Header("UI Components")]
    [SerializeField] private SponsorUpgradeComponent[] sponsorUpgradeComponents;
    
    /// <summary>
    /// Same length and order as sponsorUpgradeComponents. The stored instance is what UnbindOnPress
    /// needs to remove a binding.
    /// </summary>
    private UnityAction[] upgradeButtonHandlers;

    private PlayerData playerData => GameManager.PlayerData;
    private StreamCategories streamCategories => GameManager.StreamCategories;
    private GameConfigSponsor sponsorConfig => GameManager.GameConfigSponsor;

    private void Awake()
    {
        // Without components, the handler array stays null; the unbind helpers check for that.
        if (sponsorUpgradeComponents == null) return;

        var componentCount = sponsorUpgradeComponents.Length;
        upgradeButtonHandlers = new UnityAction[componentCount];
    }

    /// <summary>
    /// Order is slot caps, then display, then handlers. Handlers are bound once and look up their
    /// sponsor at press time, so display changes need no rebinding.
    /// </summary>
    private void Start()
    {
        SetMaxDemoLevels();
        UpdateSponsorDisplay();

        BindAllUpgradeHandlers();
    }

    private void OnEnable()
    {
        if (sponsorManager != null)
        {
            sponsorManager.OnSponsorsUpdated += UpdateSponsorDisplay;
        }
    }

    private void OnDisable()
    {
        if (sponsorManager != null)
        {
            sponsorManager.OnSponsorsUpdated -= UpdateSponsorDisplay;
        }
    }

    private void OnDestroy()
    {
        UnbindAllUpgradeHandlers();
    }

    private void SetMaxDemoLevels()
    {
        var maxLevel = sponsorConfig.MaximumSponsorLevel;
        foreach (var component in sponsorUpgradeComponents)
        {
            component.SetMaxDemoLevel(maxLevel);
        }
    }

    private void UpdateSponsorDisplay()
    {
        var activeCategoryName = playerData.ActiveStreamCategory;
        // Array.Find returns a default StreamCategory with a null name when no category matches,
        // hence the name check instead of a null check.
        var streamCategory = System.Array.Find(streamCategories.Categories,
            c => c.Name == activeCategoryName);

        if (string.IsNullOrEmpty(streamCategory.Name))
        {
            return;
        }

        UpdateCategorySponsors(streamCategory);
    }

    private void UpdateCategorySponsors(StreamCategory streamCategory)
    {
        var sponsorDefinitions = streamCategory.Sponsors;
        var sponsorRelationships = playerData.SponsorRelationships;
        var categoryIndex = sponsorManager.GetCurrentCategoryIndex();

        // Keyed by sponsor name; when the player has two relationships with the same name, the
        // first one is kept.
        var sponsorRelationshipLookup = sponsorRelationships
            .GroupBy(r => r.name)
            .ToDictionary(g => g.Key, g => g.First());

        var sb = new StringBuilder();
        sb.AppendLine("=== Configuring Sponsors for " + streamCategory.Name + " ===");
        
        var configuredSlots = 0;
        // Slots are filled in sponsor-definition order, skipping sponsors the player has no
        // relationship with, so a slot index is not a definition index. Example: with definitions
        // A, B and C and no relationship for B, slot 0 shows A and slot 1 shows C.
        for (var i = 0; i < sponsorDefinitions.Length && configuredSlots < sponsorUpgradeComponents.Length; i++)
        {
            if (!sponsorRelationshipLookup.TryGetValue(sponsorDefinitions[i].Name, out var sponsorRelationship)) continue;
            var component = sponsorUpgradeComponents[configuredSlots];

            // In demo builds, a maxed sponsor gets the demo completion display instead of the
            // normal one.
            if (sponsorManager.IsSponsorAtMaxLevel(sponsorDefinitions[i].Name))
            {
                // Handle demo mode completion
                if (GameManager.IsDemoVersion)
                {
                    component.ConfigureSponsor(sponsorDefinitions[i], sponsorRelationship);
                    component.CompleteDemoDisplay();
                    sb.AppendLine($"  [{configuredSlots}] {sponsorDefinitions[i].Name} - Max Level (Demo)");
                }
                else
                {
                    ConfigureCompleteSponsor(component, sponsorDefinitions[i], sponsorRelationship);
                    sb.AppendLine($"  [{configuredSlots}] {sponsorDefinitions[i].Name} - Max Level");
                }
            }
            else
            {
                ConfigureSponsorUpgradeButton(component, sponsorDefinitions[i], sponsorRelationship, categoryIndex);
                sb.AppendLine($"  [{configuredSlots}] {sponsorDefinitions[i].Name} - Level {sponsorRelationship.level}");
            }

            configuredSlots++;
        }

        // Disable remaining slots (purchase not available for missing sponsors)
        for (var i = configuredSlots; i < sponsorUpgradeComponents.Length; i++)
        {
            // Every slot past the last filled one is disabled, so no stale sponsor from an earlier
            // category stays visible.
            DisableSponsorSlot(sponsorUpgradeComponents[i]);
        }

        sb.AppendLine($"Total: {configuredSlots} sponsors configured");
        // The summary is built in one StringBuilder so all slots appear in a single log entry.
        Debug.Log(sb);
    }

    private void ConfigureSponsorUpgradeButton(SponsorUpgradeComponent component, Sponsor sponsor, 
        SponsorRelationship relationship, int categoryIndex)
    {
        // The cost depends on the sponsor's current level and the category index from
        // SponsorManager.
        var cost = sponsorManager.GetSponsorUpgradeCost(relationship.level, categoryIndex);
        component.ConfigureSponsor(sponsor, relationship);
        component.ConfigureUpgradeCost(cost);
    }

    private void ConfigureCompleteSponsor(SponsorUpgradeComponent component, Sponsor sponsor, 
        SponsorRelationship relationship)
    {
        component.ConfigureSponsor(sponsor, relationship);
        component.CompleteSponsorDisplay();
    }

    private void DisableSponsorSlot(SponsorUpgradeComponent component)
    {
        component.DisableSponsorDisplay();
    }

    private void BindAllUpgradeHandlers()
    {
        if (sponsorUpgradeComponents == null) return;

        for (var index = 0; index < sponsorUpgradeComponents.Length; index++)
        {
            var component = sponsorUpgradeComponents[index];
            if (component == null || component.PurchaseButton == null) continue;

            // A per-iteration copy is captured because the for-loop variable is shared across
            // iterations; capturing index would make every handler see its final value.
            var slotIndex = index;
            // Clears any earlier binding for this slot so a repeated call does not leave two
            // handlers on one button.
            UnbindUpgradeHandler(slotIndex);

            UnityAction handler = () => OnUpgradeButtonPressed(slotIndex);
            upgradeButtonHandlers[slotIndex] = handler;
            component.PurchaseButton.BindOnPress(handler);
        }
    }

    private void UnbindAllUpgradeHandlers()
    {
        if (sponsorUpgradeComponents == null || upgradeButtonHandlers == null) return;

        for (var i = 0; i < sponsorUpgradeComponents.Length; i++)
        {
            UnbindUpgradeHandler(i);
        }
    }

    private void UnbindUpgradeHandler(int slotIndex)
    {
        // Guards against a null array, which happens when there were no components at Awake, and
        // against an index past its end.
        if (upgradeButtonHandlers == null || slotIndex >= upgradeButtonHandlers.Length) return;
        if (upgradeButtonHandlers[slotIndex] == null) return;

        sponsorUpgradeComponents[slotIndex].PurchaseButton.UnbindOnPress(upgradeButtonHandlers[slotIndex]);
        upgradeButtonHandlers[slotIndex] = null;
    }

    private void OnUpgradeButtonPressed(int slotIndex)
    {
        var sponsorName = GetSponsorNameFromSlot(slotIndex);
        if (string.IsNullOrEmpty(sponsorName)) return;
            
        sponsorManager.TryUpgradeSponsor(sponsorName);
    }

    /// <summary>
    /// Must reproduce the slot order of UpdateCategorySponsors exactly; if either changes alone, a
    /// button would upgrade a different sponsor from the one it shows. Returns null when there is
    /// no active category or relationship array, or when the slot is beyond the sponsors shown.
    /// </summary>
    private string GetSponsorNameFromSlot(int slotIndex)
    {
        var sponsorRelationships = playerData.SponsorRelationships;
        var activeCategoryName = playerData.ActiveStreamCategory;
        var streamCategory = System.Array.Find(streamCategories.Categories, c => c.Name == activeCategoryName);

        if (string.IsNullOrEmpty(streamCategory.Name) || sponsorRelationships == null) return null;

        var sponsorDefinitions = streamCategory.Sponsors;
        var configuredSlots = 0;

        for (var i = 0; i < sponsorDefinitions.Length; i++)
        {
            var exists = System.Array.Exists(sponsorRelationships, r => r.name == sponsorDefinitions[i].Name);
            if (!exists) continue;

            if (configuredSlots == slotIndex)
            {
                return sponsorDefinitions[i].Name;
            }

            configuredSlots++;
        }

        return null;
    }
}
