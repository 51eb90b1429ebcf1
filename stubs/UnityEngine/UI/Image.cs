// Stand-in for UnityEngine.UI's Graphic and Image (Unity UI package, not rebuilt): keeps the state
// the game sets and draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        public virtual Material material { get; set; }

        public virtual void SetMaterialDirty()
        {
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }
}

namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
    }
}

namespace UnityEngine.UI
{
    /// <summary>Layout is not computed: rects keep the sizes the game sets.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
