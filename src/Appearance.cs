/*
 * Declares serializable appearance data. Each Appearance names an AppearanceType slot and holds
 * ordered AppearanceLayer entries. Each layer carries a sprite, HSV colour settings, sorting
 * overrides and optional masking of another appearance type.
 */
using System;
using UnityEngine;

/// <summary>
/// Values follow member order, so reordering changes stored integer values.
/// </summary>
public enum AppearanceType
{
	Head,
	HairFront,
	HairBack,
	Eyes,
	Pupils,
	LeftPupil,
	RightPupil,
	Eyebrows,
	Mouth,
	Outfit,
	Accessory,
	FaceFeature
}

[Serializable]
public struct Appearance
{
	public AppearanceType	type;
	public string			name;
	public AppearanceLayer[]	layers;
}

[Serializable]
public struct AppearanceLayer
{
	public Sprite	sprite;
	public string	layerName;
	public bool		canChangeColor;
	public HSV		defaultHSV;
	
	public bool		overrideSortLayer;
	public bool		autoOffsetHSV;
	public HSV		offsetHSV;
	public int		baseLayerIndex;
	public string	sortingLayerName;
	public bool		createsMask;
	[Tooltip("Which appearance type should be masked by this layer")]
	public AppearanceType maskedAppearanceType;
	[Tooltip("Whether the mask layer should be visible")]
	public bool			  isMaskVisible;
}
