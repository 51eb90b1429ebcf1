// Stand-in for the Windows desktop (host program, not rebuilt): the calls with which the start, the
// tests and a user's try set up the virtual desktop that stubs/win32/user32.c keeps.
using System;
using System.Runtime.InteropServices;

namespace Win32Desktop
{
    public static class Desktop
    {
        /// <summary>One 1920x1080 monitor, a dark background, no windows.</summary>
        [DllImport("user32.dll", EntryPoint = "desktop_reset")]
        public static extern void Reset();

        [DllImport("user32.dll", EntryPoint = "desktop_add_monitor")]
        public static extern int AddMonitor(int left, int top, int width, int height);

        /// <summary>Paints the background; colours are 0x00BBGGRR as Win32 packs them.</summary>
        [DllImport("user32.dll", EntryPoint = "desktop_set_background")]
        public static extern void SetBackground(uint colorref);

        [DllImport("user32.dll", EntryPoint = "desktop_open_window")]
        public static extern IntPtr OpenWindow(string title, int left, int top, int width, int height, uint fill, bool visible = true);

        [DllImport("user32.dll", EntryPoint = "desktop_close_window")]
        public static extern void CloseWindow(IntPtr window);

        [DllImport("user32.dll", EntryPoint = "desktop_set_active_window")]
        public static extern void SetActiveWindow(IntPtr window);

        [DllImport("user32.dll", EntryPoint = "desktop_set_cursor")]
        public static extern void SetCursor(int x, int y);

        [DllImport("user32.dll", EntryPoint = "desktop_set_left_button")]
        public static extern void SetLeftButton(bool down);

        [StructLayout(LayoutKind.Sequential)]
        public struct WindowState
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
            public int ExStyle;
            public bool Topmost;
            public int Alpha;
            public bool Glass;
        }

        [DllImport("user32.dll", EntryPoint = "desktop_window_state")]
        public static extern bool GetWindowState(IntPtr window, out WindowState state);

        [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
        public static extern IntPtr ActiveWindow();

        public static uint Rgb(byte r, byte g, byte b) => (uint)(r | (g << 8) | (b << 16));
    }
}
