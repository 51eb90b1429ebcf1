/*
 * Drives the category-selection menu, in which each of up to six buttons maps by array position to
 * a category in StreamCategories. A button shows either a purchase cost or a select action. Start
 * repairs missing save state and then configures the buttons. A press either activates an unlocked
 * category or spends Bits to unlock one, and both paths reconfigure every button afterwards.
 * OnEnable waits for the stream menu to appear before highlighting the active category.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(StreamManager))]
public class StreamCategorySelection : MonoBehaviour
{
    [Header("UI Components")]
    [SerializeField] private UIMenu streamCategoryMenu;
    [SerializeField] private UIMenu streamMenu;
    
    [SerializeField] private CategoryButtonComponent[] categoryButtonComponents;
    
    /// <summary>
    /// Holds one stored delegate per button slot, indexed like categoryButtonComponents.
    /// UnbindOnPress needs the original instance, so a fresh lambda would not remove the old
    /// binding.
    /// </summary>
    private UnityAction[] buttonEvents;

    private PlayerData playerData => GameManager.PlayerData;
    private StreamCategories streamCategories => GameManager.StreamCategories;
    private GameConfigStreamCategory configStreamCategory => GameManager.GameConfigStreamCategory;
    private GameConfigSponsor configSponsor => GameManager.GameConfigSponsor;

    private void Awake()
    {
        // Sized from the buttons in Awake, before Start's configuration writes into it.
        buttonEvents = new UnityAction[categoryButtonComponents.Length];
    }
    
    private void Start()
    {
            DefaultCategoryFailsafe();
            ConfigureCategoryPurchaseButtons();
    }
    
    private void OnEnable()
    {
        StartCoroutine(WaitForMenuOpenAndSelect());
    }
    
    /// <summary>
    /// Polls once per frame while streamMenu exists but is inactive; when it is unassigned, the
    /// wait is skipped. The extra frame and the end-of-frame wait let layout settle before a button
    /// is selected.
    /// </summary>
    private IEnumerator WaitForMenuOpenAndSelect()
    {
        // Wait until the stream menu is active in the hierarchy
        while (streamMenu != null && !streamMenu.gameObject.activeInHierarchy)
        {
            yield return null; // wait until next frame
        }
        
        // Wait one frame after menu shows to let layout fully initialize
        yield return null;
        yield return new WaitForEndOfFrame();

        // Now it's safe to select UI buttons
        SelectActiveCategoryButton();
    }
    
    /// <summary>
    /// Runs before button configuration so the buttons see a valid state. Both branches read
    /// Categories[0], so at least one category must be defined.
    /// </summary>
    private void DefaultCategoryFailsafe()
    {
        // If player has no unlocked categories, unlock the default one
        if (playerData.UnlockedStreamCategories == null || playerData.UnlockedStreamCategories.Length == 0)
        {
            var defaultCategory = streamCategories.Categories[0];
            ActivateCategory(defaultCategory);
            playerData.AddUnlockedStreamCategory(defaultCategory.Name);
        }
        
        // If active category is invalid, use the first category
        if (streamCategories.Categories.All(c => c.Name != playerData.ActiveStreamCategory))
        {
            // Every category name is checked, so an active name that matches none of them falls
            // back to the first category.
            var firstCategory = streamCategories.Categories[0];
            ActivateCategory(firstCategory);
        }
    }
    
    private void ConfigureCategoryPurchaseButtons()
    {
        // Button i always stands for category i. The loop stops at the shorter of the two arrays,
        // with six as a further cap.
        for (var i = 0; i < 6; i++)
        {
            if (i >= categoryButtonComponents.Length || i >= streamCategories.Categories.Length) break;
            
            var component = categoryButtonComponents[i];
            var streamCategory = streamCategories.Categories[i];
            var isUnlocked = System.Array.Exists(playerData.UnlockedStreamCategories, c => c == streamCategory.Name);
            var isStreaming = streamCategory.Name == playerData.ActiveStreamCategory;

            // Unbind previous button event (if any)
            if (buttonEvents[i] != null)
            {
                component.PurchaseButton.UnbindOnPress(buttonEvents[i]);
                buttonEvents[i] = null;
            }
            
            if (isUnlocked)
            {
                // Category is purchased - configure as "Select" button
                component.PurchaseButton.SetCost(0f);
                component.CostContent.SetActive(false);
                
                // Progress counts the category's sponsors that are at the maximum sponsor level,
                // not the ones that are unlocked.
                var numOfCategorySponsorMaxLevel = CountMaxLevelSponsors(streamCategory);
                component.SetProgress(numOfCategorySponsorMaxLevel); 
                
                // Only the active category's button is shown selected; every other unlocked button
                // is cleared.
                buttonEvents[i] = CreateSelectAction(i);

                if (isStreaming)
                {
                    component.PurchaseButton.SelectButton();
                }
                else
                {
                    component.PurchaseButton.UnselectButton();
                }
            }
            else
            {
                // Category needs purchase - configure with cost
                var unlockCost = GetCategoryUnlockCost(i);
                // The cost comes from GetCategoryUnlockCost, not the asset's UnlockCost field.
                // PurchaseCategory later spends this displayed value.
                component.PurchaseButton.SetCost(unlockCost);
                component.CostContent.SetActive(true);
                
                buttonEvents[i] = CreatePurchaseAction(i);
                component.PurchaseButton.UnselectButton();
            }
            
            component.PurchaseButton.BindOnPress(buttonEvents[i]);
        }
    }

    /// <summary>
    /// Each factory captures its own index parameter, so every button's lambda keeps its own slot
    /// number.
    /// </summary>
    private UnityAction CreateSelectAction(int index)
    {
        return () => HandleCategorySelectPress(index);
    }
    
    private UnityAction CreatePurchaseAction(int index)
    {
        return () => HandleCategoryPurchasePress(index);
    }
    
    private void ActivateCategory(StreamCategory streamCategory)
    {
        playerData.SetActiveStreamCategory(streamCategory.Name);
    }

    /// <summary>
    /// After activation, all buttons are reconfigured so the previously active one is unselected
    /// and the new one is selected.
    /// </summary>
    private void HandleCategorySelectPress(int categoryIndex)
    {
        if (categoryIndex < 0 || categoryIndex >= streamCategories.Categories.Length) return;
        ActivateCategory(streamCategories.Categories[categoryIndex]);
        ConfigureCategoryPurchaseButtons();
    }

    private void HandleCategoryPurchasePress(int categoryIndex)
    {
        PurchaseCategory(categoryIndex);
    }
    
    /// <summary>
    /// Public entry point that the purchase buttons also use. An out-of-range index or a failed
    /// SpendBits leaves everything unchanged. On success, the category is unlocked, made active and
    /// its button switched to a select action.
    /// </summary>
    public void PurchaseCategory(int categoryIndex)
    {
        // Check if we have enough Bits to purchase the category
        if (categoryIndex < 0 || categoryIndex >= streamCategories.Categories.Length) return;
        if (categoryIndex >= categoryButtonComponents.Length) return;
        
        var streamCategory = streamCategories.Categories[categoryIndex];
        var component = categoryButtonComponents[categoryIndex];
        // The price is the button's current Cost, so it depends on
        // ConfigureCategoryPurchaseButtons having run first.
        if (!Currency.SpendBits(component.PurchaseButton.Cost)) return;
        
        playerData.AddUnlockedStreamCategory(streamCategory.Name);
        
        ActivateCategory(streamCategory);
        
        component.CostContent.SetActive(false);
        component.PurchaseButton.SetCost(0f);
        
        var numOfCategorySponsorMaxLevel = CountMaxLevelSponsors(streamCategory);
        component.SetProgress(numOfCategorySponsorMaxLevel);

        if (buttonEvents[categoryIndex] != null)
        {
            component.PurchaseButton.UnbindOnPress(buttonEvents[categoryIndex]);
        }

        buttonEvents[categoryIndex] = CreateSelectAction(categoryIndex);
        component.PurchaseButton.BindOnPress(buttonEvents[categoryIndex]);
        
        // The full refresh rebinds every slot, replacing the binding made just above with an
        // equivalent select action and unselecting the previously active category.
        ConfigureCategoryPurchaseButtons();
    }

    /// <summary>
    /// Relies on button position matching category position, as in
    /// ConfigureCategoryPurchaseButtons.
    /// </summary>
    private void SelectActiveCategoryButton()
    {
        // Get active category name from player save data.
        var activeCategory = playerData.ActiveStreamCategory;
        
        // Lookup index from the stream categories array.
        var index = System.Array.FindIndex(streamCategories.Categories,
            c => c.Name == activeCategory);
        
        // Validate that that index actually exists.
        if (index < 0 || index >= categoryButtonComponents.Length)
        {
            Debug.LogWarning($"Could not find category button for active category: {activeCategory}");
            return;
        }
        
        // Select that UIButton's component.
        categoryButtonComponents[index].PurchaseButton.SelectButton();
    }
    
    private int CountMaxLevelSponsors(StreamCategory streamCategory)
    {
        // Get values from configs.
        var maximumSponsorLevel = configSponsor.MaximumSponsorLevel;
        
        // Match sponsor levels against definition values.
        var count = 0;

        if (streamCategory.Sponsors == null || playerData.SponsorRelationships == null)
        {
            return 0;
        }

        foreach (var sponsor in streamCategory.Sponsors)
        {
            // When the player has no relationship with a sponsor, Array.Find returns a default
            // relationship, which is compared here with level zero.
            var relationship = System.Array.Find(playerData.SponsorRelationships, r => r.name == sponsor.Name);

            if (relationship.level >= maximumSponsorLevel)
            {
                count++;
            }
        }

        return count;
    }
    
    /// <summary>
    /// Index 0 is free; index k costs CategoryBaseCost times CategoryCostGrowthRate to the power
    /// k-1, rounded. With a base of 1000 and a rate of 2, index 1 costs 1000 and index 3 costs
    /// 4000.
    /// </summary>
    public int GetCategoryUnlockCost(int categoryIndex)
    {
        if (categoryIndex <= 0) return 0;

        var adjustedIndex = categoryIndex - 1;
        return Mathf.RoundToInt(configStreamCategory.CategoryBaseCost *
                                Mathf.Pow(configStreamCategory.CategoryCostGrowthRate, adjustedIndex));
    }
}
