/// <summary>
/// Three boost kinds, numbered in declaration order from zero.
/// </summary>
public enum BoostType
{
	Overclock,
	Viewbot,
	Agent,
}
