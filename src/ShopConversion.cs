/*
 * Drives the shop panel that converts between bits and clicks through a ConversionManager. Awake
 * binds the two purchase buttons to the conversion calls and sets their starting costs. It then
 * hooks UpdateConversionDisplay to the menu opening and to every PlayerData update. That refresh
 * writes the efficiency as a percentage, shows the current cost of each direction and sets the
 * same costs on the buttons, so costs stay current as player data changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopConversion : MonoBehaviour
{
    [SerializeField] private ConversionManager conversionManager;
    [SerializeField] private PurchaseButton bitsToClicksButton;
    [SerializeField] private PurchaseButton clicksToBitsButton;
    [SerializeField] private UIMenu conversionMenu;
    
    [Header("Information Display")]
    [SerializeField] private TextMeshProUGUI conversionEfficiencyText;
    [SerializeField] private TextMeshProUGUI bitsText;
    [SerializeField] private TextMeshProUGUI clicksText;

    /// <summary>
    /// Read from GameManager on every access, so Awake and OnDestroy each check it for null. If it
    /// is null in Awake, no update subscription is made.
    /// </summary>
    private PlayerData playerData => GameManager.PlayerData;

    private void Awake()
    {
        ConfigurePurchaseButtons();
        
        if (conversionMenu != null)
        {
            conversionMenu.BindOnMenuOpened(UpdateConversionDisplay);
        }
        
        if (playerData != null)
        {
            playerData.OnUpdateData += UpdateConversionDisplay;
        }
    }

    private void OnDestroy()
    {
        if (playerData != null)
        {
            playerData.OnUpdateData -= UpdateConversionDisplay;
        }
    }

    private void ConfigurePurchaseButtons()
    {
        if (bitsToClicksButton != null)
        {
            bitsToClicksButton.BindOnPress(PurchaseBitsToClicksConversion);
            // This is only the starting cost; UpdateButtonCosts replaces it on each display
            // refresh.
            bitsToClicksButton.SetCost(conversionManager.GetBitsToClicksCost());
        }

        if (clicksToBitsButton != null)
        {
            clicksToBitsButton.BindOnPress(PurchaseClicksToBitsConversion);
            clicksToBitsButton.SetCost(conversionManager.GetClicksToBitsCost());
        }
    }

    private void PurchaseBitsToClicksConversion()
    {
        // The ConversionManager does the spending and crediting, and the log treats a false result
        // as too few bits.
        if (conversionManager.ConvertBitsToClicks())
        {
            Debug.Log($"[ShopConversion] Successfully converted bits to {conversionManager.GetBitsToClicksRate()} clicks");
        }
        else
        {
            Debug.Log("[ShopConversion] Failed to convert bits to clicks - insufficient bits");
        }
    }

    private void PurchaseClicksToBitsConversion()
    {
        if (conversionManager.ConvertClicksToBits())
        {
            Debug.Log($"[ShopConversion] Successfully converted clicks to {conversionManager.GetClicksToBitsRate():F2} bits");
        }
        else
        {
            Debug.Log("[ShopConversion] Failed to convert clicks to bits - insufficient clicks");
        }
    }

    private void UpdateConversionDisplay()
    {
        UpdateConversionEfficiencyDisplay();
        UpdateConversionRatesDisplay();
        UpdateButtonCosts();
    }

    private void UpdateConversionEfficiencyDisplay()
    {
        if (conversionEfficiencyText == null)
        {
            return;
        }

        float efficiency = conversionManager.GetConversionEfficiency();
        // P0 formats a fraction as a whole percentage, so 0.75 shows as 75 %, with symbol
        // placement set by the current culture.
        conversionEfficiencyText.text = $"{efficiency:P0}";
    }

    private void UpdateConversionRatesDisplay()
    {
        if (bitsText != null)
        {
            // The bits cost is read as a float and the clicks cost as an int. Both go through
            // FormatBigNumber, and an empty string is used if it returns null.
            float bitsCost = conversionManager.GetBitsToClicksCost();
            bitsText.text = NumberFormatter.FormatBigNumber(bitsCost) ?? "";
        }

        if (clicksText != null)
        {
            int clicksCost = conversionManager.GetClicksToBitsCost();
            clicksText.text = NumberFormatter.FormatBigNumber(clicksCost) ?? "";
        }
    }

    /// <summary>
    /// Keeps the button prices equal to the costs shown in the text fields.
    /// </summary>
    private void UpdateButtonCosts()
    {
        if (bitsToClicksButton != null)
        {
            bitsToClicksButton.SetCost(conversionManager.GetBitsToClicksCost());
        }

        if (clicksToBitsButton != null)
        {
            clicksToBitsButton.SetCost(conversionManager.GetClicksToBitsCost());
        }
    }
}
