// Stand-in for UnityEngine.Input (engine host, not rebuilt): state that the host sets. A key
// pressed by the host is down for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Space,
        Escape,
        Return
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressedThisFrame = new HashSet<KeyCode>();

        /// <summary>Host: the pointer's position in screen pixels.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Host: held mouse buttons, 0 left, 1 right, 2 middle.</summary>
        public static bool[] mouseButtons { get; } = new bool[3];

        /// <summary>Host: a key is held.</summary>
        public static bool anyKey { get; set; }

        public static bool GetMouseButton(int button) => mouseButtons[button];

        public static bool GetKeyDown(KeyCode key) => pressedThisFrame.Contains(key);

        /// <summary>Host: the key goes down at the next frame.</summary>
        public static void PressKey(KeyCode key) => pressed.Add(key);

        internal static void Reset()
        {
            pressed.Clear();
            pressedThisFrame.Clear();
            mousePosition = Vector3.zero;
            anyKey = false;
            System.Array.Clear(mouseButtons, 0, mouseButtons.Length);
        }

        internal static void EndFrame()
        {
            pressedThisFrame.Clear();
            pressedThisFrame.UnionWith(pressed);
            pressed.Clear();
        }
    }
}
