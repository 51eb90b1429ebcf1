/*
 * Runs an automatic test player that measures how fast the economy progresses. While enabled, each
 * frame it forces Time.timeScale to gameSpeed, adds up simulated time, refreshes the session
 * statistics and pushes any active click-target minigame to its goal. Every purchaseCheckInterval
 * of real time it tries three purchases in turn: the next stream category, then the cheapest
 * affordable equipment upgrade, then the cheapest affordable sponsor upgrade. All statistics are
 * measured against a baseline that StartSession records, so a session must start before the rates
 * mean anything. SponsorProgressInfo and SponsorCategoryProgress hold the per-sponsor and
 * per-category rows that the statistics fill in.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using System.Reflection;

/// <summary>
/// Automatically plays the game by simulating player interactions and purchases to test game progression and balance.
/// </summary>
public class AutoPlayer : MonoBehaviour
{
    [SerializeField] private bool autoPlayEnabled = false;
    /// <summary>
    /// Used twice: as the Time.timeScale applied in Update and as the multiplier that turns real
    /// frame time into simulated time.
    /// </summary>
    [SerializeField, Range(1f, 100)] private float gameSpeed = 1f;

    [Header("Auto-Purchase Settings")]
    [SerializeField] private bool autoBuyEquipment = true;
    [SerializeField] private bool autoBuySponsors = true;
    [SerializeField] private bool autoUnlockCategories = true;

    [Header("Auto-Play Minigames")]
    [SerializeField] private bool autoWinMinigames = true;
    [SerializeField] private ClickTargetGame clickTargetGame;

    [Header("Purchase Interval")]
    [SerializeField] private float purchaseCheckInterval = 0.5f; // Check for purchases every 0.5s

    /// <summary>
    /// Reset to zero rather than reduced by the interval, so any time past the interval is dropped
    /// at each check.
    /// </summary>
    private float purchaseTimer;

    [Header("References")]
    [SerializeField] private ShopEquipment shopEquipment;
    [SerializeField] private SponsorManager sponsorManager;
    [SerializeField] private StreamCategorySelection categorySelection;

    // Statistics
    private float sessionStartTime;
    /// <summary>
    /// Baseline values captured by StartSession. Every "earned" and "gained" figure is the current
    /// value minus these, so spending more than was earned gives a negative total.
    /// </summary>
    private float startBits;
    private int startClicks;
    private int startLevel;
    private float lastBits;
    private int lastClicks;

    // REAL TIME DISPLAYS
    private string realTimeDuration = "0s";
    private string simulatedTimeDuration = "0s";

    // CURRENCY DISPLAYS
    private string currentBits = "0";
    private string currentClicks = "0";
    private int currentLevel = 1;
    private string totalBitsEarned = "0";
    private string totalClicksEarned = "0";
    private string bitsPerHour = "0";
    private string clicksPerHour = "0";
    private string bitsPerSimHour = "0";
    private string clicksPerSimHour = "0";

    // EQUIPMENT DISPLAYS
    private string monitorLevel = "1 / 100";
    private string keyboardLevel = "1 / 100";
    private string mouseLevel = "1 / 100";
    private string microphoneLevel = "1 / 100";
    private string headsetLevel = "1 / 100";
    private string cameraLevel = "1 / 100";

    // PASSIVE INCOME DISPLAYS
    private float accumulatedSimulatedTime;
    /// <summary>
    /// Holds the previous frame's realtimeSinceStartup. Update, OnEnable and StartSession set it,
    /// so the first delta after a session starts is near zero.
    /// </summary>
    private float lastRealTime;
    private int levelsGained;
    private float bitsPerSecond;
    private float clicksPerSecond;
    private float bitsPerSimSecond;
    private float clicksPerSimSecond;

    // EQUIPMENT DISPLAYS (Continued)
    private float equipmentAvgProgress;

    // SPONSOR DISPLAYS
    private int unlockedSponsors;
    private int totalSponsors;
    private float avgSponsorLevel;
    private string lowestSponsorLevel = "N/A";
    private string highestSponsorLevel = "N/A";
    private float sponsorAvgProgress;
    private int maxedSponsors;

    // CATEGORY DISPLAYS
    private SponsorCategoryProgress category0Progress = new SponsorCategoryProgress();
    private SponsorCategoryProgress category1Progress = new SponsorCategoryProgress();
    private SponsorCategoryProgress category2Progress = new SponsorCategoryProgress();
    private SponsorCategoryProgress category3Progress = new SponsorCategoryProgress();
    private SponsorCategoryProgress category4Progress = new SponsorCategoryProgress();
    private SponsorCategoryProgress category5Progress = new SponsorCategoryProgress();

    // PURCHASE COUNTS
    private int equipmentPurchases;
    private int sponsorPurchases;
    private int categoriesUnlocked;
    private int minigamesWon;

    // CONVENIENCE
    private PlayerData playerData => GameManager.PlayerData;
    private GameConfig config => GameManager.GameConfig;

    private void OnEnable()
    {
        lastRealTime = Time.realtimeSinceStartup;

        if (autoPlayEnabled)
        {
            StartSession();
        }
    }

    /// <summary>
    /// Records the last time scale this component wrote. The disabled branch of Update then writes
    /// 1 only once, not every frame.
    /// </summary>
    private float currentTimeScale = 1f;

    private void Update()
    {
        if (!autoPlayEnabled)
        {
            if (currentTimeScale != 1f)
            {
                Time.timeScale = 1f;
                currentTimeScale = 1f;
            }
            return;
        }

        // Apply game speed
        if (Mathf.Abs(Time.timeScale - gameSpeed) > 0.01f)
        {
            Time.timeScale = gameSpeed;
            currentTimeScale = gameSpeed;
        }

        // Calculate real time passed since last frame
        float currentRealTime = Time.realtimeSinceStartup;
        // Real time is used so that the delta is not already scaled by timeScale before gameSpeed
        // is applied to it.
        float realDeltaTime = currentRealTime - lastRealTime;

        // Add simulated time (accounts for game speed)
        accumulatedSimulatedTime += realDeltaTime * gameSpeed;

        lastRealTime = currentRealTime;

        // Update stats
        UpdateSessionStats();

        if (autoWinMinigames && clickTargetGame != null)
        {
            AutoWinMinigame();
        }

        // Handle purchases on a timer (unscaled time)
        purchaseTimer += Time.unscaledDeltaTime;

        // Within one tick the category unlock spends bits first, so the equipment affordability
        // checks see the balance that remains afterwards.
        if (purchaseTimer >= purchaseCheckInterval)
        {
            purchaseTimer = 0f;

            // Categories
            if (autoUnlockCategories)
            {
                TryUnlockNextCategory();
            }

            // Equipment
            if (autoBuyEquipment)
            {
                TryBuyEquipment();
            }

            if (autoBuySponsors)
            {
                TryBuySponsors();
            }
        }
    }

    /// <summary>
    /// Recomputes every display field from live currency, player data and config. It runs each
    /// enabled frame, so values track the current state without any event hooks.
    /// </summary>
    private void UpdateSessionStats()
    {
        // Update REAL TIME
        float currentRealTime = Time.realtimeSinceStartup;
        float realTimeElapsed = currentRealTime - sessionStartTime;
        realTimeDuration = FormatTime(realTimeElapsed);

        // Update SIMULATED TIME (account for game speed)
        simulatedTimeDuration = FormatTime(accumulatedSimulatedTime);

        // Update CURRENCY DISPLAYS
        float currentBitsValue = Currency.Bits;
        int currentClicksValue = Currency.Clicks;
        int currentLevelValue = playerData.Level;
        // Bits are a float and are truncated to long before rounding for display.
        long bitsToDisplay = NumberFormatter.RoundCurrencyForDisplay((long)currentBitsValue);
        long clicksToDisplay = NumberFormatter.RoundCurrencyForDisplay(currentClicksValue);
        currentBits = NumberFormatter.FormatBigNumber(bitsToDisplay);
        currentClicks = NumberFormatter.FormatBigNumber(clicksToDisplay);
        currentLevel = currentLevelValue;

        // Calculate totals earned THIS SESSION
        float bitsEarned = currentBitsValue - startBits;
        int clicksEarned = currentClicksValue - startClicks;
        levelsGained = currentLevelValue - startLevel;

        totalBitsEarned = NumberFormatter.FormatBigNumber((long)bitsEarned);
        totalClicksEarned = NumberFormatter.FormatBigNumber(clicksEarned);

        // Calculate rates
        if (realTimeElapsed > 0.1f)
        {
            // REAL TIME HOURLY RATES
            bitsPerSecond = bitsEarned / realTimeElapsed;
            clicksPerSecond = clicksEarned / realTimeElapsed;
            // Example: 50 bits earned in 10 real seconds is 5 per second, shown as 18000 per hour.
            bitsPerHour = NumberFormatter.FormatBigNumber((long)(bitsPerSecond * 3600f));
            clicksPerHour = NumberFormatter.FormatBigNumber((long)(clicksPerSecond * 3600f));
        }

        if (accumulatedSimulatedTime > 0.1f)
        {
            // SIMULATED TIME HOURLY RATES (EARNINGS PER GAME HOUR)
            bitsPerSimSecond = bitsEarned / accumulatedSimulatedTime;
            clicksPerSimSecond = clicksEarned / accumulatedSimulatedTime;
            bitsPerSimHour = NumberFormatter.FormatBigNumber((long)(bitsPerSimSecond * 3600f));
            clicksPerSimHour = NumberFormatter.FormatBigNumber((long)(clicksPerSimSecond * 3600f));
        }

        // Update EQUIPMENT DISPLAYS
        // Equipment
        int maxEquipmentLevel = config.Equipment.MaximumEquipmentLevel;

        // Example: level 25 with a maximum of 100 gives "25 / 100 (25.0%)".
        monitorLevel = $"{playerData.MonitorLevel} / {maxEquipmentLevel} ({playerData.MonitorLevel * 100f / maxEquipmentLevel:F1}%)";
        keyboardLevel = $"{playerData.KeyboardLevel} / {maxEquipmentLevel} ({playerData.KeyboardLevel * 100f / maxEquipmentLevel:F1}%)";
        mouseLevel = $"{playerData.MouseLevel} / {maxEquipmentLevel} ({playerData.MouseLevel * 100f / maxEquipmentLevel:F1}%)";
        microphoneLevel = $"{playerData.MicrophoneLevel} / {maxEquipmentLevel} ({playerData.MicrophoneLevel * 100f / maxEquipmentLevel:F1}%)";
        headsetLevel = $"{playerData.HeadsetLevel} / {maxEquipmentLevel} ({playerData.HeadsetLevel * 100f / maxEquipmentLevel:F1}%)";
        cameraLevel = $"{playerData.CameraLevel} / {maxEquipmentLevel} ({playerData.CameraLevel * 100f / maxEquipmentLevel:F1}%)";

        // Average EQUIPMENT progress
        equipmentAvgProgress = ((playerData.MonitorLevel + playerData.KeyboardLevel +
                                playerData.MouseLevel + playerData.MicrophoneLevel +
                                playerData.HeadsetLevel + playerData.CameraLevel) * 100f) /
                            (6f * maxEquipmentLevel);

        // Update SPONSOR DISPLAYS
        SponsorRelationship[] sponsors = playerData.SponsorRelationships;
        // When there are no relationships, the sponsor and category fields are not touched and
        // keep their last values.
        if (sponsors != null && sponsors.Length > 0)
        {
            // A sponsor counts as unlocked at level 1 or above. Level 0 means locked, the same
            // rule TryBuySponsors applies.
            var unlocked = sponsors.Where(s => s.level >= 1).ToArray();
            unlockedSponsors = unlocked.Length;
            totalSponsors = sponsors.Length;

            if (unlockedSponsors > 0)
            {
                // Average SPONSOR relationship level (absolute levels)
                avgSponsorLevel = (float)unlocked.Average(s => s.level);

                // Average SPONSOR progress (percentage toward max)
                int maxSponsorLevel = config.Sponsor.MaximumSponsorLevel;
                // The mean of the per-sponsor percentages. Levels 10 and 30 with a maximum of 50
                // give 20% and 60%, so the average is 40%.
                float totalProgressPercent = unlocked.Sum(s => (s.level * 100f) / maxSponsorLevel);
                sponsorAvgProgress = totalProgressPercent / unlockedSponsors;

                // Lowest/highest
                int minLevel = unlocked.Min(s => s.level);
                int maxLevel = unlocked.Max(s => s.level);
                lowestSponsorLevel = $"{minLevel} / {maxSponsorLevel}";
                highestSponsorLevel = $"{maxLevel} / {maxSponsorLevel}";

                // Maxed count
                maxedSponsors = unlocked.Count(s => s.level >= maxSponsorLevel);
            }
            else
            {
                avgSponsorLevel = 0f;
                sponsorAvgProgress = 0f;
                lowestSponsorLevel = "N/A";
                highestSponsorLevel = "N/A";
                maxedSponsors = 0;
            }

            // Update CATEGORY DISPLAYS
            UpdateCategoryProgress();
        }
    }

    /// <summary>
    /// Update the SPONSOR CATEGORY displays with current data.
    /// </summary>
    private void UpdateCategoryProgress()
    {
        // Fills six fixed slots by category index. Categories past index 5 are ignored. A slot
        // whose index is beyond the array returns early and keeps whatever it held before.
        StreamCategories categories = GameManager.StreamCategories;
        if (categories == null || categories.Categories == null) return;

        StreamCategory[] allCategories = categories.Categories;
        int maxSponsorLevel = config.Sponsor.MaximumSponsorLevel;

        // Update each category progress display
        UpdateSingleCategoryProgress(category0Progress, 0, allCategories, maxSponsorLevel);
        UpdateSingleCategoryProgress(category1Progress, 1, allCategories, maxSponsorLevel);
        UpdateSingleCategoryProgress(category2Progress, 2, allCategories, maxSponsorLevel);
        UpdateSingleCategoryProgress(category3Progress, 3, allCategories, maxSponsorLevel);
        UpdateSingleCategoryProgress(category4Progress, 4, allCategories, maxSponsorLevel);
        UpdateSingleCategoryProgress(category5Progress, 5, allCategories, maxSponsorLevel);
    }

    /// <summary>
    /// Update a SPONSOR CATEGORY display node with current data.
    /// </summary>
    private void UpdateSingleCategoryProgress(SponsorCategoryProgress categoryProgress, int categoryIndex,
                                          StreamCategory[] categories, int maxSponsorLevel)
    {
        if (categoryIndex >= categories.Length) return;

        StreamCategory category = categories[categoryIndex];
        categoryProgress.categoryName = category.Name;

        // Check if category is unlocked
        bool unlocked = playerData.UnlockedStreamCategories != null &&
                        playerData.UnlockedStreamCategories.Any(c => c == category.Name);
        categoryProgress.isUnlocked = unlocked;

        if (!unlocked)
        {
            // Don't show sponsors for locked categories
            categoryProgress.sponsors.Clear();
            return;
        }

        Sponsor[] sponsors = category.Sponsors;
        if (sponsors == null || sponsors.Length == 0)
        {
            categoryProgress.sponsors.Clear();
            return;
        }

        // Clear old data
        categoryProgress.sponsors.Clear();

        // Collect progress data for all sponsors in this category
        foreach (Sponsor sponsor in sponsors)
        {
            // A null relationships array yields no value at all. A name with no match yields a
            // default struct whose name is null. The check below skips both cases, so only
            // sponsors with a stored relationship appear.
            SponsorRelationship? relationship = playerData.SponsorRelationships?
                .FirstOrDefault(r => r.name == sponsor.Name);

            if (relationship.HasValue && relationship.Value.name != null)
            {
                SponsorProgressInfo info = new SponsorProgressInfo
                {
                    name = sponsor.Name,
                    level = relationship.Value.level,
                    maxLevel = maxSponsorLevel,
                    progress = (relationship.Value.level * 100f) / maxSponsorLevel,
                    isMaxed = relationship.Value.level >= maxSponsorLevel,
                    isUnlocked = relationship.Value.level >= 1
                };

                categoryProgress.sponsors.Add(info);
            }
        }
    }

    /// <summary>
    /// Truncates to whole minutes and seconds above one minute. Example: 45.25 gives "45.3s", and
    /// 3725 gives 62 minutes and 5 seconds, shown as "1h 2m 5s".
    /// </summary>
    private string FormatTime(float seconds)
    {
        if (seconds < 60f)
        {
            return $"{seconds:F1}s";
        }
        else
        {
            int minutes = (int)(seconds / 60f);
            int secs = (int)(seconds % 60f);
            if (minutes < 60)
                return $"{minutes}m {secs}s";
            else
            {
                int hours = minutes / 60;
                minutes %= 60;
                return $"{hours}h {minutes}m {secs}s";
            }
        }
    }

    // Minigame win event
    private void AutoWinMinigame()
    {
        // Find the FieldInfo for isGameActive and points - they're private
        FieldInfo isActiveField = typeof(ClickTargetGame).GetField("isGameActive", BindingFlags.NonPublic | BindingFlags.Instance);
        if (isActiveField != null && (bool)isActiveField.GetValue(clickTargetGame))
        {
            // Access the private points field and set it to the goal directly
            FieldInfo pointsField = typeof(ClickTargetGame).GetField("points", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo goalField = typeof(ClickTargetGame).GetField("pointsGoal", BindingFlags.NonPublic | BindingFlags.Instance);

            if (pointsField != null && goalField != null)
            {
                // The unboxing casts require the active flag to be a bool and the goal to be a
                // float. Any other field type throws InvalidCastException.
                float goal = (float)goalField.GetValue(clickTargetGame);

                // Set points to just one more than goal to trigger the win
                pointsField.SetValue(clickTargetGame, goal + 1f);

                // Track
                minigamesWon++;
            }
        }
    }

    /// <summary>
    /// Buys the next SPONSOR CATEGORY when it is affordable.
    /// </summary>
    private void TryUnlockNextCategory()
    {
        // A null unlocked list is treated as one category unlocked. The count doubles as the index
        // of the next category to buy, capped at six.
        int currentUnlocked = playerData.UnlockedStreamCategories?.Length ?? 1;
        if (currentUnlocked >= 6) return; // Max 6 categories

        float costForNext = GetCategoryUnlockCost(currentUnlocked);
        if (!Currency.CanAffordBits(costForNext)) return;

        categorySelection.PurchaseCategory(currentUnlocked);
        categoriesUnlocked++;
    }

    /// <summary>
    /// Index 0 is free. From index 1 the cost is base multiplied by the growth rate raised to index
    /// minus 1. For example, base 1000 and rate 2 give 4000 for index 3.
    /// </summary>
    private float GetCategoryUnlockCost(int categoryIndex)
    {
        return (categoryIndex == 0) ? 0f :
            config.StreamCategory.CategoryBaseCost * Mathf.Pow(config.StreamCategory.CategoryCostGrowthRate, categoryIndex - 1);
    }

    /// <summary>
    /// Picks the cheapest affordable upgrade that is not maxed. Ties keep the lowest index because
    /// the comparison is strict. The index goes to ShopEquipment's non-public Upgrade method, so
    /// the level array order must match the numbering Upgrade expects.
    /// </summary>
    private void TryBuyEquipment()
    {
        if (shopEquipment == null) return;

        int cheapestCategory = -1;
        int lowestCost = int.MaxValue;

        // Check all 6 equipment categories
        int[] currentLevels = new int[] {
            playerData.MonitorLevel,
            playerData.KeyboardLevel,
            playerData.MouseLevel,
            playerData.MicrophoneLevel,
            playerData.HeadsetLevel,
            playerData.CameraLevel
        };

        for (int i = 0; i < 6; i++)
        {
            // Skip already maxed equipment
            if (currentLevels[i] >= config.Equipment.MaximumEquipmentLevel)
                continue;

            int cost = GetEquipmentUpgradeCost(currentLevels[i]);
            if (cost < lowestCost && Currency.CanAffordBits(cost))
            {
                lowestCost = cost;
                cheapestCategory = i;
            }
        }

        // Buy the cheapest available upgrade
        if (cheapestCategory >= 0)
        {
            MethodInfo upgradeMethod = typeof(ShopEquipment)
                .GetMethod("Upgrade", BindingFlags.NonPublic | BindingFlags.Instance);

            // If Upgrade cannot be found by reflection, nothing is bought and the purchase counter
            // does not change.
            if (upgradeMethod != null)
            {
                upgradeMethod.Invoke(shopEquipment, new object[] { cheapestCategory });
                equipmentPurchases++;
            }
        }
    }

    /// <summary>
    /// Skips locked (level 0) and maxed sponsors and prices every remaining sponsor with the
    /// manager's current category index. The counter is incremented only when TryUpgradeSponsor
    /// reports success.
    /// </summary>
    private void TryBuySponsors()
    {
        if (sponsorManager == null) return;

        string cheapestSponsor = null;
        int lowestCost = int.MaxValue;

        SponsorRelationship[] sponsors = playerData.SponsorRelationships;
        if (sponsors == null || sponsors.Length == 0) return;

        int currentCategoryIndex = sponsorManager.GetCurrentCategoryIndex();

        // Check all sponsors
        foreach (SponsorRelationship sponsor in sponsors)
        {
            // Skip locked sponsors
            if (sponsor.level == 0)
                continue;

            // Skip already maxed sponsors
            if (sponsor.level >= config.Sponsor.MaximumSponsorLevel)
                continue;

            int cost = sponsorManager.GetSponsorUpgradeCost(sponsor.level, currentCategoryIndex);

            if (cost < lowestCost && Currency.CanAffordClicks(cost))
            {
                lowestCost = cost;
                cheapestSponsor = sponsor.name;
            }
        }

        // Buy the cheapest available sponsor upgrade
        if (!string.IsNullOrEmpty(cheapestSponsor) && sponsorManager.TryUpgradeSponsor(cheapestSponsor))
        {
            sponsorPurchases++;
        }
    }

    /// <summary>
    /// Computes base times rate raised to level minus 1, rounded to an int and then snapped by
    /// RoundCostToNiceValue. Level 1 costs the base. Base 100 with rate 1.5 at level 3 gives 225
    /// before snapping.
    /// </summary>
    private int GetEquipmentUpgradeCost(int currentLevel)
    {
        int rawCost = Mathf.RoundToInt(config.Equipment.EquipmentBaseCost *
            Mathf.Pow(config.Equipment.EquipmentCostGrowthRate, currentLevel - 1));
        return NumberFormatter.RoundCostToNiceValue(rawCost);
    }

    // EVENTS
    private void ToggleAutoPlay()
    {
        autoPlayEnabled = !autoPlayEnabled;

        if (autoPlayEnabled)
        {
            StartSession();

            Time.timeScale = gameSpeed;
            currentTimeScale = gameSpeed;
        }
        else
        {
            // Reset time scale when disabled
            Time.timeScale = 1f;
            currentTimeScale = 1f;
        }
    }

    /// <summary>
    /// Purchase counters are cleared here. Levels gained and the earned totals reset through the
    /// new baseline.
    /// </summary>
    private void ResetStats()
    {
        StartSession();

        equipmentPurchases = 0;
        sponsorPurchases = 0;
        categoriesUnlocked = 0;
        minigamesWon = 0;
    }

    /// <summary>
    /// Both time fields take the same instant, so elapsed real time and the next frame delta start
    /// from zero.
    /// </summary>
    private void StartSession()
    {
        sessionStartTime = Time.realtimeSinceStartup;
        lastRealTime = Time.realtimeSinceStartup;
        accumulatedSimulatedTime = 0f;

        startBits = Currency.Bits;
        startClicks = Currency.Clicks;
        startLevel = playerData.Level;
        lastBits = startBits;
        lastClicks = startClicks;
    }

    private void OnDisable()
    {
        // Reset time scale
        Time.timeScale = 1f;
    }

    private void OnApplicationQuit()
    {
        // Reset time scale
        Time.timeScale = 1f;
    }
}

/// <summary>
/// Serializable structure to format SPONSOR progress data for each SPONSOR (used for Inspector display).
/// </summary>
[System.Serializable]
public class SponsorProgressInfo
{
    [HideInInspector] public string name;
    [HideInInspector] public int level;
    [HideInInspector] public int maxLevel;
    [HideInInspector] public float progress;
    [HideInInspector] public bool isMaxed;
    [HideInInspector] public bool isUnlocked;

    /// <summary>
    /// Example: level 10 of 50 gives "Name: 10/50 (20.0%)", with " ✓ MAXED" appended at or above
    /// the maximum.
    /// </summary>
    public string DisplayInfo => $"{name}: {level}/{maxLevel} ({progress:F1}%)" + (isMaxed ? " ✓ MAXED" : "");
}

/// <summary>
/// Serializable structure to format SPONSOR CATEGORY progress data (used for Inspector display).
/// </summary>
[System.Serializable]
public class SponsorCategoryProgress
{
    [HideInInspector] public string categoryName = "";
    [HideInInspector] public bool isUnlocked;
    public string CategoryHeader => isUnlocked
        ? $"📁 {categoryName} ({sponsors.Count} sponsors)"
        : $"🔒 {categoryName} (Locked)";

    public List<SponsorProgressInfo> sponsors = new List<SponsorProgressInfo>();
}
