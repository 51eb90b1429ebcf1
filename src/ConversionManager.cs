using UnityEngine;

/// <summary>
/// Converts between bits and clicks. The amount converted grows with the player level from
/// MinConversionAmount at level 1 to MaxConversionAmount at MaxPlayerLevelForScaling; the keyboard
/// level sets how much of the exchange survives the conversion.
/// </summary>
public class ConversionManager : MonoBehaviour
{
    private PlayerData playerData => GameManager.PlayerData;
    private GameConfigConversion conversionConfig => GameManager.GameConfigConversion;
    private GameConfigPassiveEquipmentBonuses passiveEquipmentConfig => GameManager.GameConfigPassiveEquipmentBonuses;

    /// <summary>
    /// The bits taken by one bits-to-clicks conversion, and given back (before efficiency) by one
    /// clicks-to-bits conversion.
    /// </summary>
    private int GetConversionAmount()
    {
        int maxLevel = conversionConfig.MaxPlayerLevelForScaling;
        float t = maxLevel > 1 ? (playerData.Level - 1f) / (maxLevel - 1f) : 1f;
        return Mathf.RoundToInt(Mathf.Lerp(conversionConfig.MinConversionAmount, conversionConfig.MaxConversionAmount, t));
    }

    public float GetConversionEfficiency()
    {
        return Mathf.Clamp01(passiveEquipmentConfig.KeyboardClicksConversionBonus * playerData.KeyboardLevel);
    }

    public int GetBitsToClicksCost() => GetConversionAmount();

    public int GetClicksToBitsCost() => Mathf.RoundToInt(GetConversionAmount() * conversionConfig.BitsToClicksExchangeRate);

    /// <summary>
    /// Clicks gained by one bits-to-clicks conversion.
    /// </summary>
    public int GetBitsToClicksRate() => Mathf.RoundToInt(GetConversionAmount() * conversionConfig.BitsToClicksExchangeRate * GetConversionEfficiency());

    /// <summary>
    /// Bits gained by one clicks-to-bits conversion.
    /// </summary>
    public float GetClicksToBitsRate() => GetConversionAmount() * GetConversionEfficiency();

    public bool ConvertBitsToClicks()
    {
        int clicks = GetBitsToClicksRate();
        if (!Currency.SpendBits(GetBitsToClicksCost()))
        {
            return false;
        }

        Currency.AddClicks(clicks);
        return true;
    }

    public bool ConvertClicksToBits()
    {
        float bits = GetClicksToBitsRate();
        if (!Currency.SpendClicks(GetClicksToBitsCost()))
        {
            return false;
        }

        Currency.AddBits(bits);
        return true;
    }
}
