// Stand-in for TextMeshPro's TextMeshProUGUI (outside package, not rebuilt): keeps its text and
// draws nothing.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";
    }
}
