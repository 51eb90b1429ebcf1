/*
 * Pairs a Mood with the Appearance used in its place.
 */
using System;

[Serializable]
public struct AppearanceStateOverride
{
	public Mood mood;
	public Appearance overrideAppearance;
}
