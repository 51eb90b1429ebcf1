/*
 * Stores a chosen appearance by name, type and slot, with per-layer HSV colours.
 */
using System;

[Serializable]
public struct SavedAppearance
{
	public string appearanceName;
	public AppearanceType appearanceType;
	public int slotIndex;
	public HSV[] layersHSV;
}
