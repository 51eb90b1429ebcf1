// Stand-in for TextMeshPro's TextMeshProUGUI (outside package, not rebuilt): keeps its text and
// draws nothing.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
