/*
 * Identifies an unlocked appearance by its type and name.
 */
using System;

[Serializable]
public struct UnlockedAppearance
{
	public AppearanceType appearanceType;
	public string appearanceName;
}
