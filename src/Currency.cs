using UnityEngine;

/// <summary>
/// Bits and clicks of the player, read and written through GameManager.PlayerData. A spend short
/// of the balance changes nothing and returns false.
/// </summary>
public static class Currency
{
    private static PlayerData playerData => GameManager.PlayerData;

    public static float Bits => playerData.Bits;
    public static int Clicks => playerData.Clicks;

    public static void AddBits(float amount)
    {
        playerData.SetBits(playerData.Bits + amount);
    }

    public static void AddClicks(int amount)
    {
        playerData.SetClicks(playerData.Clicks + amount);
    }

    public static bool CanAffordBits(float cost) => playerData.Bits >= cost;

    public static bool CanAffordClicks(int cost) => playerData.Clicks >= cost;

    public static bool SpendBits(float cost)
    {
        if (!CanAffordBits(cost))
        {
            return false;
        }

        playerData.SetBits(playerData.Bits - cost);
        return true;
    }

    public static bool SpendClicks(int cost)
    {
        if (!CanAffordClicks(cost))
        {
            return false;
        }

        playerData.SetClicks(playerData.Clicks - cost);
        return true;
    }
}
