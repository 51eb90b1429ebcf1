/*
 * Checks rules that need no running game: save encryption, change-only events on PlayerData and
 * the number formatting helpers.
 */
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void EachEncryptionTakesAFreshIv()
    {
        Assert.NotEqual(CryptoUtility.EncryptJson("{}").iv, CryptoUtility.EncryptJson("{}").iv);
    }

    [Fact]
    public void PlayerDataSettersSkipUnchangedValues()
    {
        var data = ScriptableObject.CreateInstance<PlayerData>();
        data.SetSaveFilePayload(new SaveFilePayload { level = 2, bits = 10f });
        int levelEvents = 0, bitsEvents = 0;
        data.OnLevelChanged += () => levelEvents++;
        data.OnBitsChanged += () => bitsEvents++;

        data.SetLevel(2);
        // 10.005 counts as unchanged from 10, so neither setter fires and Bits keeps 10; 3 and
        // 12.5 each fire once.
        data.SetBits(10.005f);
        Assert.Equal(0, levelEvents);
        Assert.Equal(0, bitsEvents);
        Assert.Equal(10f, data.Bits);

        data.SetLevel(3);
        data.SetBits(12.5f);
        Assert.Equal(1, levelEvents);
        Assert.Equal(1, bitsEvents);
    }

    [Theory]
    [InlineData(2000f, "2K")]
    [InlineData(12.5f, "12.50")]
    [InlineData(-1500000f, "-1.5M")]
    public void BigNumbersAreShortened(float number, string text)
    {
        Assert.Equal(text, NumberFormatter.FormatBigNumber(number));
    }

    /// <summary>
    /// Each case keeps two significant digits with halves going up: 125 gives 130, 1450 gives 1500,
    /// 123456 gives 120000.
    /// </summary>
    [Theory]
    [InlineData(125, 130)]
    [InlineData(1450, 1500)]
    [InlineData(123456, 120000)]
    public void CostsRoundToNiceValues(int cost, int nice)
    {
        Assert.Equal(nice, NumberFormatter.RoundCostToNiceValue(cost));
    }
}
