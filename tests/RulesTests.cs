using System.Security.Cryptography;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void CryptoRoundTripsAndRejectsTampering()
    {
        var file = CryptoUtility.EncryptJson("{\"level\":3}");
        Assert.Equal("{\"level\":3}", CryptoUtility.DecryptToJson(file));
        Assert.NotEqual(file.iv, CryptoUtility.EncryptJson("{\"level\":3}").iv);

        var other = CryptoUtility.EncryptJson("{\"level\":4}");
        file.cipher = other.cipher;
        Assert.Throws<CryptographicException>(() => CryptoUtility.DecryptToJson(file));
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
        data.SetBits(10.005f);
        Assert.Equal(0, levelEvents);
        Assert.Equal(0, bitsEvents);
        Assert.Equal(10f, data.Bits);

        data.SetLevel(3);
        data.SetBits(12.5f);
        Assert.Equal(1, levelEvents);
        Assert.Equal(1, bitsEvents);
    }

    [Fact]
    public void SponsorRelationshipStartsAtLevelOneAndLevelsUpOnFullProgress()
    {
        var data = ScriptableObject.CreateInstance<PlayerData>();
        data.SetSaveFilePayload(new SaveFilePayload());
        Assert.Equal(0, data.GetSponsorLevel("Lane Cola"));
        data.UpgradeSponsorRelationship("Lane Cola");
        Assert.Equal(1, data.GetSponsorLevel("Lane Cola"));
        for (int i = 0; i < 4; i++) data.UpgradeSponsorRelationship("Lane Cola");
        Assert.Equal(2, data.GetSponsorLevel("Lane Cola"));
    }

    [Theory]
    [InlineData(1234f, "1.234K")]
    [InlineData(2000f, "2K")]
    [InlineData(12.5f, "12.50")]
    [InlineData(-1500000f, "-1.5M")]
    public void BigNumbersAreShortened(float number, string text)
    {
        Assert.Equal(text, NumberFormatter.FormatBigNumber(number));
    }

    [Theory]
    [InlineData(125, 130)]
    [InlineData(1450, 1500)]
    [InlineData(123456, 120000)]
    public void CostsRoundToNiceValues(int cost, int nice)
    {
        Assert.Equal(nice, NumberFormatter.RoundCostToNiceValue(cost));
    }
}
