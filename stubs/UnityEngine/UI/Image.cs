// Stand-in for UnityEngine.UI.Image (Unity UI package, not rebuilt): keeps the state the game sets
// and draws nothing.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }
}
