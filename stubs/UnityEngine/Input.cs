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

        public static bool GetKeyDown(KeyCode key) => pressedThisFrame.Contains(key);

        /// <summary>Host: the key goes down at the next frame.</summary>
        public static void PressKey(KeyCode key) => pressed.Add(key);

        internal static void EndFrame()
        {
            pressedThisFrame.Clear();
            pressedThisFrame.UnionWith(pressed);
            pressed.Clear();
        }
    }
}
