// Stand-in for UnityEngine.Input (engine host, not rebuilt): state that the host sets; GetKeyDown
// sees no key press.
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
        /// <summary>Host: the pointer's position in screen pixels.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Host: held mouse buttons, 0 left, 1 right, 2 middle.</summary>
        public static bool[] mouseButtons { get; } = new bool[3];

        /// <summary>Host: a key is held.</summary>
        public static bool anyKey { get; set; }

        public static bool GetMouseButton(int button) => mouseButtons[button];

        public static bool GetKeyDown(KeyCode key) => false;

        internal static void Reset()
        {
            mousePosition = Vector3.zero;
            anyKey = false;
            System.Array.Clear(mouseButtons, 0, mouseButtons.Length);
        }
    }
}
