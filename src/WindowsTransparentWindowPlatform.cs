/*
 * Drives the window through user32 and dwmapi calls on one handle. Initialize must run first,
 * because it captures the handle that every other method uses. If it finds none, the handle stays
 * zero and the other methods still make their API calls with it. Style changes read the extended
 * style, flip one bit and write the style back, so all other bits survive.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// The player window on Windows: a layered window whose frame is extended over the client area,
/// so that only what the game draws shows, with its opacity, click-through and topmost state set
/// through user32.
/// </summary>
public class WindowsTransparentWindowPlatform : ITransparentWindowPlatform
{
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_LAYERED = 0x00080000;
    private const int WS_EX_TRANSPARENT = 0x00000020;
    private const uint LWA_ALPHA = 0x00000002;
    private const uint SWP_NOSIZE = 0x0001;
    private const uint SWP_NOMOVE = 0x0002;
    private const uint SWP_NOZORDER = 0x0004;
    private const uint SWP_NOACTIVATE = 0x0010;
    private const uint SWP_SHOWWINDOW = 0x0040;
    private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
    private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

    private nint windowHandle;

    public nint WindowHandle => windowHandle;

    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("user32.dll")]
    private static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte bAlpha, uint dwFlags);

    [DllImport("user32.dll")]
    private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("dwmapi.dll")]
    private static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS margins);

    [StructLayout(LayoutKind.Sequential)]
    private struct MARGINS
    {
        public int cxLeftWidth;
        public int cxRightWidth;
        public int cyTopHeight;
        public int cyBottomHeight;
    }

    public void Initialize(int width, int height, Vector2Int position, float opacity)
    {
        // The player window is the active one while the game starts.
        windowHandle = GetActiveWindow();
        if (windowHandle == IntPtr.Zero)
        {
            Debug.LogError("[TransparentWindow] No player window found.");
            return;
        }

        // Margins of -1 make DWM extend the frame across the entire client area.
        MARGINS margins = new MARGINS { cxLeftWidth = -1, cxRightWidth = -1, cyTopHeight = -1, cyBottomHeight = -1 };
        DwmExtendFrameIntoClientArea(windowHandle, ref margins);

        // WS_EX_LAYERED is OR-ed into the existing style before UpdateOpacity, since
        // SetLayeredWindowAttributes works only on a layered window.
        SetWindowLong(windowHandle, GWL_EXSTYLE, GetWindowLong(windowHandle, GWL_EXSTYLE) | WS_EX_LAYERED);
        UpdateOpacity(opacity);
        // SWP_NOZORDER keeps the stacking order and SWP_NOACTIVATE avoids taking focus.
        // SWP_SHOWWINDOW shows the window at the given position and size.
        SetWindowPos(windowHandle, IntPtr.Zero, position.x, position.y, width, height, SWP_NOZORDER | SWP_NOACTIVATE | SWP_SHOWWINDOW);
    }

    public void SetClickThrough(bool clickthrough)
    {
        int exStyle = GetWindowLong(windowHandle, GWL_EXSTYLE);
        // WS_EX_TRANSPARENT lets mouse input pass to the windows below. Clearing it with & ~
        // leaves every other style bit as it was.
        exStyle = clickthrough ? exStyle | WS_EX_TRANSPARENT : exStyle & ~WS_EX_TRANSPARENT;
        SetWindowLong(windowHandle, GWL_EXSTYLE, exStyle);
    }

    public void UpdateWindowSize(int width, int height)
    {
        // SWP_NOMOVE makes SetWindowPos ignore the 0, 0 position, so only the size changes.
        SetWindowPos(windowHandle, IntPtr.Zero, 0, 0, width, height, SWP_NOMOVE | SWP_NOZORDER | SWP_NOACTIVATE);
    }

    public void UpdateWindowPosition(Vector2Int position)
    {
        // SWP_NOSIZE makes the zero width and height ignored, so only the position changes.
        SetWindowPos(windowHandle, IntPtr.Zero, position.x, position.y, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
    }

    public void UpdateOpacity(float opacity)
    {
        // Opacity is clamped and then scaled to a byte. For example, 0.5 gives RoundToInt(127.5) =
        // 128, 1.2 gives 255 and -1 gives 0.
        SetLayeredWindowAttributes(windowHandle, 0, (byte)Mathf.RoundToInt(Mathf.Clamp01(opacity) * 255f), LWA_ALPHA);
    }

    public void SetAlwaysOnTop(bool alwaysOnTop)
    {
        // HWND_TOPMOST or HWND_NOTOPMOST moves the window into or out of the topmost band. NOMOVE
        // and NOSIZE make the zero position and size ignored.
        SetWindowPos(windowHandle, alwaysOnTop ? HWND_TOPMOST : HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
    }
}
