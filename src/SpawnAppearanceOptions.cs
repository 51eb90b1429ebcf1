/*
 * Builds a pooled grid of appearance item buttons, six per horizontal row, and refills it whenever
 * the AppearanceManager reports a new active appearance type. Initialise subscribes to that event
 * and instantiates, once, enough rows and items for the largest type. Each change then hides all
 * rows, shows only the rows needed, and configures items for the type's appearances minus those
 * active in other slots. It then hands the visible buttons to the menu and selects the current
 * slot's appearance. Cleanup unsubscribes and destroys the pooled objects.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using LanvoNor.UI;

[System.Serializable]
public class SpawnAppearanceOptions
{
    [SerializeField]
    private GameObject subcontentContainer;
    
    [SerializeField]
    private AppearanceItemComponent appearanceItemComponentPrefab;
    
    [SerializeField]
    private UIMenu appearanceMenu;
    
    [SerializeField]
    private GameObject appearanceHorizontalLayoutComponentPrefab;
    
    [SerializeField]
    private Sprite noneIconSprite;
    
    /// <summary>
    /// Row width. The same value sizes the pool in CacheAppearanceItems and maps pool item i to row
    /// i / 6 when items are shown.
    /// </summary>
    private const int itemsPerLayout = 6;
    
    /// <summary>
    /// Both pools are built once by CacheAppearanceItems and reused for every type.
    /// </summary>
    private AppearanceItemComponent[] cachedAppearanceItems;
    private GameObject[] cachedLayouts;
    private AppearanceManager appearanceManager;
    
    public AppearanceItemComponent[] CachedAppearanceItems => cachedAppearanceItems;
    
    public void Initialise(AppearanceManager _appearanceManager)
    {
        appearanceManager = _appearanceManager;
        
        // SetAppearanceItems reads both pools without a null check, so they must exist before the
        // first type change; CacheAppearanceItems creates them here.
        appearanceManager.OnUpdateActiveAppearanceType += OnUpdateAppearanceType;
        CacheAppearanceItems();
    }
    
    public void Cleanup()
    {
        if (appearanceManager != null)
        {
            appearanceManager.OnUpdateActiveAppearanceType -= OnUpdateAppearanceType;
        }

        // Unity compares destroyed objects equal to null, hence the checks. Setting the arrays to
        // null makes a repeat Cleanup skip them.
        if (cachedAppearanceItems != null)
        {
            foreach (var item in cachedAppearanceItems)
            {
                if (item != null)
                {
                    Object.Destroy(item.gameObject);
                }
            }
            cachedAppearanceItems = null;
        }

        if (cachedLayouts != null)
        {
            foreach (var layout in cachedLayouts)
            {
                if (layout != null)
                {
                    Object.Destroy(layout);
                }
            }
            cachedLayouts = null;
        }
    }
    
    private void OnUpdateAppearanceType(AppearanceType appearanceType)
    {
        ClearPreviousOptions();
        SetAppearanceItems(appearanceType);
    }

    private void ClearPreviousOptions()
    {
        // Rows are only deactivated, not destroyed, so SetAppearanceItems can reuse their items.
        if (cachedLayouts == null) return;

        foreach (var layout in cachedLayouts)
        {
            if (layout != null)
            {
                layout.SetActive(false);
            }
        }
    }

    private void SetAppearanceItems(AppearanceType appearanceType)
    {
        if (!appearanceManager.appearanceTypeDict.ContainsKey(appearanceType))
            return;

        var availableAppearances = appearanceManager.appearanceTypeDict[appearanceType];
        
        // An appearance active in another slot of this type is left out of the list. The one in
        // the current slot is kept, so it still appears and can be selected.
        var activeAppearances = GetActiveAppearancesForType(appearanceType);
        int currentSlotIndex = appearanceManager.ActiveSlotIndex;
        
        var filteredAppearances = new List<AppearanceItemData>();
        foreach (var item in availableAppearances)
        {
            bool isCurrentlyActive = false;
            foreach (var active in activeAppearances)
            {
                if (active.slotIndex != currentSlotIndex && 
                    active.appearanceName == item.Appearance.name)
                {
                    isCurrentlyActive = true;
                    break;
                }
            }
            
            if (!isCurrentlyActive)
            {
                filteredAppearances.Add(item);
            }
        }
        
        int appearanceCount = filteredAppearances.Count;
        
        // These four types get an extra 'none' item at position 0, which shifts every appearance
        // one place along. CacheAppearanceItems applies the same rule when sizing the pool.
        bool hasNoneOption = (appearanceType == AppearanceType.HairFront || 
                              appearanceType == AppearanceType.HairBack ||
                              appearanceType == AppearanceType.Accessory ||
                              appearanceType == AppearanceType.FaceFeature);
        
        if (hasNoneOption)
        {
            appearanceCount += 1;
        }

        // Example: 13 remaining appearances plus 'none' make 14 items and 3 rows. Items 0 to 13
        // are shown; pool items from 14 on are hidden, or skipped when their row is inactive.
        int requiredLayouts = Mathf.CeilToInt(appearanceCount / (float)itemsPerLayout);

        for (int i = 0; i < cachedLayouts.Length; i++)
        {
            cachedLayouts[i].SetActive(i < requiredLayouts);
        }

        var activeButtons = new List<BetterButton>();

        for (int i = 0; i < cachedAppearanceItems.Length; i++)
        {
            int layoutIndex = i / itemsPerLayout;

            // Items in inactive rows are not touched; the inactive row keeps them out of view.
            if (layoutIndex >= requiredLayouts)
            {
                continue;
            }

            if (i < appearanceCount)
            {
                if (hasNoneOption && i == 0)
                {
                    cachedAppearanceItems[i].ConfigureNoneOption(appearanceType, noneIconSprite);
                    cachedAppearanceItems[i].ShowButton();
                    activeButtons.Add(cachedAppearanceItems[i].Button);
                }
                else
                {
                    // With a 'none' item, pool item i shows filtered appearance i - 1.
                    int filteredAppearanceIndex = hasNoneOption ? i - 1 : i;
                    
                    if (filteredAppearanceIndex >= 0 && filteredAppearanceIndex < filteredAppearances.Count && 
                        filteredAppearances[filteredAppearanceIndex] != null)
                    {
                        var appearanceItemData = filteredAppearances[filteredAppearanceIndex];
                        // Locked appearances are still shown, with their unlock state passed to
                        // the item.
                        bool isUnlocked = appearanceManager.PlayerData.IsAppearanceUnlocked(appearanceType, appearanceItemData.Appearance.name);
                        cachedAppearanceItems[i].ConfigureAppearance(appearanceItemData, isUnlocked);
                        cachedAppearanceItems[i].ShowButton();
                        activeButtons.Add(cachedAppearanceItems[i].Button);
                    }
                    else
                    {
                        cachedAppearanceItems[i].HideButton();
                    }
                }
            }
            else
            {
                cachedAppearanceItems[i].HideButton();
            }
        }

        // Only the shown buttons, in grid order, are given to the menu.
        appearanceMenu.AssignButtons(activeButtons.ToArray());
        
        SelectActiveAppearanceButton(appearanceType);
    }
    
    private List<SavedAppearance> GetActiveAppearancesForType(AppearanceType type)
    {
        var result = new List<SavedAppearance>();
        var allActive = appearanceManager.GetAllActiveAppearances();
        
        foreach (var appearance in allActive)
        {
            if (appearance.appearanceType == type)
            {
                result.Add(appearance);
            }
        }
        
        return result;
    }

    private void SelectActiveAppearanceButton(AppearanceType appearanceType)
    {
        // Looks up the appearance in the current slot and selects the pooled button with the same
        // name; nothing is selected if the slot has none.
        int activeSlotIndex = appearanceManager.ActiveSlotIndex;
        
        var activeAppearance = appearanceManager.GetActiveAppearance(appearanceType, activeSlotIndex);
        if (!activeAppearance.HasValue)
            return;

        string activeAppearanceName = activeAppearance.Value.appearanceName;

        // The whole pool is searched, hidden items included, and the first name match wins.
        foreach (var item in cachedAppearanceItems)
        {
            if (item.AppearanceName == activeAppearanceName)
            {
                item.Button.SelectButton();
                return;
            }
        }

        Debug.LogWarning($"Could not find button for active appearance: {activeAppearanceName}");
    }

    private void CacheAppearanceItems()
    {
        // The pool size is the largest item count over all types in the dictionary, counting the
        // 'none' item for the four types that have one, so any type fits without instantiating
        // more.
        int maxAppearanceCount = 0;

        foreach (AppearanceType appearanceType in System.Enum.GetValues(typeof(AppearanceType)))
        {
            if (appearanceManager.appearanceTypeDict.ContainsKey(appearanceType))
            {
                int count = appearanceManager.appearanceTypeDict[appearanceType].Count;
                
                if (appearanceType == AppearanceType.HairFront || 
                    appearanceType == AppearanceType.HairBack ||
                    appearanceType == AppearanceType.Accessory ||
                    appearanceType == AppearanceType.FaceFeature)
                {
                    count += 1;
                }
                
                if (count > maxAppearanceCount)
                {
                    maxAppearanceCount = count;
                }
            }
        }

        // Example: a largest count of 14 gives 3 rows holding 6, 6 and 2 items; a count of 0
        // creates nothing.
        int layoutCount = Mathf.CeilToInt(maxAppearanceCount / (float)itemsPerLayout);
        cachedLayouts = new GameObject[layoutCount];
        cachedAppearanceItems = new AppearanceItemComponent[maxAppearanceCount];

        int itemIndex = 0;
        for (int layoutIdx = 0; layoutIdx < layoutCount; layoutIdx++)
        {
            GameObject layout = Object.Instantiate(appearanceHorizontalLayoutComponentPrefab, subcontentContainer.transform);
            // Rows start inactive and are only shown by SetAppearanceItems.
            layout.SetActive(false); 
            cachedLayouts[layoutIdx] = layout;

            int itemsInCurrentLayout = Mathf.Min(itemsPerLayout, maxAppearanceCount - itemIndex);
            for (int i = 0; i < itemsInCurrentLayout; i++)
            {
                var item = Object.Instantiate(appearanceItemComponentPrefab, layout.transform);
                item.HideButton();
                cachedAppearanceItems[itemIndex] = item;
                itemIndex++;
            }
        }
    }
}
