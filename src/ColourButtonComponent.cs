/*
 * Groups a button with the Image that shows its colour.
 */
using System;
using UnityEngine.UI;
using SwordSlashStudio.UI;

[Serializable]
public struct ColourButtonComponent
{
	public BetterButton button;
	public Image		colourImage;
}
