/*
 * Holds tooltip title, multiline body text and a scaled positional offset.
 */
using System;
using UnityEngine;

[Serializable]
public struct TooltipContent
{
	public string	Title;
	[TextArea] public string	Body;
	public Vector2	scaledOffset;
}
