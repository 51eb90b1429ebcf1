using UnityEngine;

public static class NumberFormatter
{
    /// <summary>
    /// Examples: 1234 gives "1.234K", 1500 gives "1.5K", 12.5 gives "12.50". For 2000 the text goes
    /// "2.000", then "2.", then "2K" after both TrimEnd calls.
    /// </summary>
    public static string FormatBigNumber(float number)
    {
        if (number < 0)
        {
            return "-" + FormatBigNumber(-number);
        }
        
        // Less than 1,000
        if (number < 1000)
        {
            if (number % 1 != 0)
            {
                return number.ToString("F2");
            }
            return number.ToString("F0");
        }
        
        // 1,000 to 999,999
        if (number < 1000000)
        {
            float result = number / 1000f;
            return result.ToString("F3").TrimEnd('0').TrimEnd('.', ',') + "K";
        }
        
        // 1,000,000 to 999,999,999
        if (number < 1000000000)
        {
            float result = number / 1000000f;
            return result.ToString("F3").TrimEnd('0').TrimEnd('.', ',') + "M";
        }
        
        // 1,000,000,000 to 999,999,999,999
        if (number < 1000000000000)
        {
            float result = number / 1000000000f;
            return result.ToString("F3").TrimEnd('0').TrimEnd('.', ',') + "B";
        }
        
        // 1,000,000,000,000+
        float result2 = number / 1000000000000f;
        return result2.ToString("F3").TrimEnd('0').TrimEnd('.', ',') + "T";
    }
    
    // Overload for integers
    public static string FormatBigNumber(int number)
    {
        return FormatBigNumber((float)number);
    }
    
    // Overload for long integers
    public static string FormatBigNumber(long number)
    {
        // The float cast keeps about seven significant digits, which is more than the four shown.
        return FormatBigNumber((float)number);
    }
    
    // Rounds cost to nice values for display and calculation
    // < 1K: round to nearest 10
    // 1K to < 10K: round to nearest 100
    // 10K to < 100K: round to nearest 1K
    // 100K to < 1M: round to nearest 10K
    // 1M to < 10M: round to nearest 100K
    // 10M+: round to nearest 1M
    public static int RoundCostToNiceValue(int cost)
    {
        if (cost < 1000)
        {
            // Adding half a step before integer division rounds halves up: 125 gives 130 and 124
            // gives 120. Negative values truncate toward zero, so -7 gives 0.
            return ((cost + 5) / 10) * 10;
        }
        else if (cost < 10000)
        {
            return ((cost + 50) / 100) * 100;
        }
        else if (cost < 100000)
        {
            return ((cost + 500) / 1000) * 1000;
        }
        else if (cost < 1000000)
        {
            return ((cost + 5000) / 10000) * 10000;
        }
        else if (cost < 10000000)
        {
            return ((cost + 50000) / 100000) * 100000;
        }
        else
        {
            return ((cost + 500000) / 1000000) * 1000000;
        }
    }
    
    // Overload for float costs
    public static float RoundCostToNiceValue(float cost)
    {
        // The fraction is truncated before rounding: 14.9 becomes 14, then 10.
        return RoundCostToNiceValue((int)cost);
    }
    
    // Rounds currency display for UI (player wallet only, doesn't affect game logic)
    // < 1K: round to nearest 1
    // 1K to < 10K: round to nearest 10
    // 10K to < 100K: round to nearest 100
    // 100K to < 1M: round to nearest 1K
    // 1M to < 10M: round to nearest 10K
    // 10M+: round to nearest 100K
    public static long RoundCurrencyForDisplay(long amount)
    {
        if (amount < 1000)
        {
            // Values under 1000 are shown exactly.
            return amount;
        }
        else if (amount < 10000)
        {
            return ((amount + 5) / 10) * 10;
        }
        else if (amount < 100000)
        {
            return ((amount + 50) / 100) * 100;
        }
        else if (amount < 1000000)
        {
            return ((amount + 500) / 1000) * 1000;
        }
        else if (amount < 10000000)
        {
            return ((amount + 5000) / 10000) * 10000;
        }
        else
        {
            return ((amount + 50000) / 100000) * 100000;
        }
    }
}
