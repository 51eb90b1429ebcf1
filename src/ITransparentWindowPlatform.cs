/*
 * Platform-neutral control of a transparent window's size, position, opacity, click-through and
 * stacking.
 */
using UnityEngine;

public interface ITransparentWindowPlatform
{
	/// <summary>
	/// The native-sized integer handle of the window.
	/// </summary>
	nint WindowHandle { get; }
	void Initialize(int width, int height, Vector2Int position, float opacity);
	void SetClickThrough(bool clickthrough);
	void UpdateWindowSize(int width, int height);
	void UpdateWindowPosition(Vector2Int position);
	void UpdateOpacity(float opacity);
	void SetAlwaysOnTop(bool alwaysOnTop);
}
