/// <summary>
/// Four moods, numbered in declaration order from zero.
/// </summary>
public enum Mood
{
	Normal,
	Angry,
	Sleepy,
	Happy
}
