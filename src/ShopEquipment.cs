/*
 * Runs the equipment upgrade shop for six items, each identified by an index from 0 (Monitor) to 5
 * (Camera). EquipmentConfig turns the game config into a max-level test and an upgrade cost.
 * EquipmentDataAccessor maps an index to the matching level on PlayerData. EquipmentUIConfigurator
 * sets each button to normal, maxed or demo-maxed from the current level. ShopEquipment builds
 * these three helpers in Awake, binds each button to Upgrade for its index, and reconfigures every
 * button whenever player data reports an update while the component is enabled.
 */
using UnityEngine;

public class EquipmentConfig
{
    private GameConfigEquipment EquipmentSettings => GameManager.GameConfig.Equipment;
    
    /// <summary>
    /// A level at or above the configured maximum counts as maxed.
    /// </summary>
    public bool IsAtMaxLevel(int level) => level >= EquipmentSettings.MaximumEquipmentLevel;
    public int GetUpgradeCost(int currentLevel) => GetEquipmentUpgradeCost(currentLevel);
    public int MaximumEquipmentLevel => EquipmentSettings.MaximumEquipmentLevel;
    
    public int GetEquipmentUpgradeCost(int currentLevel)
    {
        // Cost grows geometrically from the base cost at level 1. With base 100 and growth 1.5,
        // level 3 costs 100 × 1.5² = 225, which is rounded to an int and then adjusted by
        // RoundCostToNiceValue.
        return NumberFormatter.RoundCostToNiceValue(Mathf.RoundToInt(EquipmentSettings.EquipmentBaseCost * Mathf.Pow(EquipmentSettings.EquipmentCostGrowthRate, currentLevel - 1)));
    }
}

public class EquipmentDataAccessor
{
    private PlayerData playerData => GameManager.PlayerData;
    
    /// <summary>
    /// Index order matches the equipment names in ShopEquipment; any other index reads as level 0.
    /// </summary>
    public int GetLevel(int index) => index switch
    {
        0 => playerData.MonitorLevel,
        1 => playerData.KeyboardLevel,
        2 => playerData.MouseLevel,
        3 => playerData.MicrophoneLevel,
        4 => playerData.HeadsetLevel,
        5 => playerData.CameraLevel,
        _ => 0
    };
    
    public void SetLevel(int index, int value)
    {
        // Indexes outside 0 to 5 change nothing.
        switch (index)
        {
            case 0: playerData.SetMonitorLevel(value); break;
            case 1: playerData.SetKeyboardLevel(value); break;
            case 2: playerData.SetMouseLevel(value); break;
            case 3: playerData.SetMicrophoneLevel(value); break;
            case 4: playerData.SetHeadsetLevel(value); break;
            case 5: playerData.SetCameraLevel(value); break;
        }
    }
}

public class EquipmentUIConfigurator
{
    private readonly EquipmentConfig config;
    private readonly string[] equipmentNames;
    private readonly string[] equipmentDescriptions;
    
    public EquipmentUIConfigurator(EquipmentConfig config, string[] equipmentNames, string[] equipmentDescriptions)
    {
        this.config = config;
        this.equipmentNames = equipmentNames;
        this.equipmentDescriptions = equipmentDescriptions;
    }
    
    public void ConfigureButton(EquipmentUpgradeButtonComponent component, int currentLevel, int index)
    {
        // Maxed buttons have purchasing locked. In the demo build they get their own look and a
        // DEMO MAX tooltip.
        if (config.IsAtMaxLevel(currentLevel))
        {
            if (GameManager.IsDemoVersion)
                ConfigureAsDemoMaxed(component, currentLevel, index);
            else
                ConfigureAsMaxed(component, currentLevel, index);
        }
        else
            ConfigureAsNormal(component, currentLevel, index);
    }
    
    private void ConfigureAsNormal(EquipmentUpgradeButtonComponent component, int level, int index)
    {
        component.SetNormal();
        component.PurchaseButton.SetCost(config.GetUpgradeCost(level));
        // The tooltip shows the step being bought, such as "3 > 4", above the description.
        component.Tooltip.SetTooltipContent(equipmentNames[index], $"{level} > {level + 1}\n{equipmentDescriptions[index]}");
    }
    
    private void ConfigureAsMaxed(EquipmentUpgradeButtonComponent component, int level, int index)
    {
        component.SetMaxed();
        component.PurchaseButton.SetPurchaseLocked(true);
        component.Tooltip.SetTooltipContent(equipmentNames[index], $"Level {level} (MAX)\n{equipmentDescriptions[index]}");
    }
    
    private void ConfigureAsDemoMaxed(EquipmentUpgradeButtonComponent component, int level, int index)
    {
        component.SetDemoMaxed();
        component.PurchaseButton.SetPurchaseLocked(true);
        component.Tooltip.SetTooltipContent(equipmentNames[index], $"Level {level} (DEMO MAX)\n{equipmentDescriptions[index]}");
    }
}

public class ShopEquipment : MonoBehaviour
{
    private static readonly string[] equipmentNames = {"Monitor", "Keyboard", "Mouse", "Microphone", "Headset", "Camera"};
    /// <summary>
    /// Indexed in step with equipmentNames and the button array.
    /// </summary>
    [SerializeField] [TextArea] private string[] equipmentDescriptions = new string[6];
    
    [SerializeField] private ShopManager shopManager;
    [SerializeField] private EquipmentUpgradeButtonComponent[] equipmentUpgradeButtons;
    
    private EquipmentConfig config;
    private EquipmentUIConfigurator ui;
    private EquipmentDataAccessor dataAccessor;

    private PlayerData playerData => shopManager.PlayerData;

    /// <summary>
    /// The helpers must exist before buttons are bound and configured. Awake runs before OnEnable,
    /// so they are ready when the update subscription starts.
    /// </summary>
    private void Awake()
    {
        InitializeSystems();
        BindUpgradeButtons();
        ConfigureUpgradeButtons();
    }

    private void OnEnable()
    {
        playerData.OnUpdateData += ConfigureUpgradeButtons;
    }

    private void OnDisable()
    {
        playerData.OnUpdateData -= ConfigureUpgradeButtons;
    }

    private void InitializeSystems()
    {
        config = new EquipmentConfig();
        dataAccessor = new EquipmentDataAccessor();
        ui = new EquipmentUIConfigurator(config, equipmentNames, equipmentDescriptions);
    }

    private void BindUpgradeButtons()
    {
        for (int i = 0; i < equipmentUpgradeButtons.Length; i++)
        {
            // A fresh copy per iteration, so each closure upgrades its own slot.
            int index = i;
            equipmentUpgradeButtons[i].PurchaseButton
                .BindOnPress(() => Upgrade(index));
        }
    }

    private void ConfigureUpgradeButtons()
    {
        for (int i = 0; i < equipmentUpgradeButtons.Length; i++)
        {
            int currentLevel = dataAccessor.GetLevel(i);
            ui.ConfigureButton(equipmentUpgradeButtons[i], currentLevel, i);
        }
    }

    private void Upgrade(int index)
    {
        int currentLevel = dataAccessor.GetLevel(index);

        // The level is checked again when the button is pressed, so a maxed item is not upgraded
        // even if its button still fires.
        if (config.IsAtMaxLevel(currentLevel))
        {
            Debug.LogWarning($"{equipmentNames[index]} is already at {(GameManager.IsDemoVersion ? "demo " : "")}maximum level {config.MaximumEquipmentLevel}");
            return;
        }

        // The level rises by one only if SpendBits reports that the bits were spent.
        if (Currency.SpendBits(config.GetUpgradeCost(currentLevel)))
            dataAccessor.SetLevel(index, currentLevel + 1);
    }
}
