/*
 * Holds a sponsor's name, current level and float progress value.
 */
using System;

[Serializable]
public struct SponsorRelationship
{
	public string	name;
	public int		level;
	public float	progress;
}
