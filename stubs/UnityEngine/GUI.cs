// Stand-in for the engine's immediate-mode GUI (renderer, not rebuilt): OnGUI is never called, so
// these members only keep what is set and draw nothing.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        /// <summary>
        /// Copies only the font size and style, while Unity's copy constructor copies every
        /// setting, text colours included.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
        }

        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; } = new GUISkin();

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void Label(string text, params object[] options)
        {
        }
    }

    /// <summary>The player window's size in pixels.</summary>
    public static class Screen
    {
        /// <summary>
        /// These are settable here, but Unity's Screen.width and height are read-only.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
        }
    }
}
