/// <summary>
/// Two currency kinds, numbered in declaration order from zero.
/// </summary>
public enum CurrencyType
{
	Bits,
	Clicks
}
