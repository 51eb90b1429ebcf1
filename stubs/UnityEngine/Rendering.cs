// Stand-in for the engine's drawing parts (renderer, not rebuilt): Canvas, Camera and Gizmos keep
// the state the game sets and draw nothing; canvases are screen-space overlay.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }

        public static void ForceUpdateCanvases()
        {
        }
    }

    /// <summary>An orthographic camera: screen pixels map to world units around its position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        /// <summary>Draws nothing: the target texture keeps what it held.</summary>
        public void Render()
        {
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = orthographicSize * 2f / Screen.height;
            var origin = transform.position;
            return new Vector3(origin.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                origin.y + (position.y - Screen.height / 2f) * unitsPerPixel, origin.z + position.z);
        }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var gameObject in EngineHost.GameObjects)
                {
                    if (gameObject.tag == "MainCamera" && gameObject.activeInHierarchy && gameObject.GetComponent<Camera>() is Camera camera && camera.enabled) return camera;
                }
                return null;
            }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }
}
