// Stand-in for the maker's UI library toggle (outside code, not to be had): a Toggle.
using UnityEngine.UI;

namespace SwordSlashStudio.UI
{
    public class BetterToggle : Toggle
    {
    }
}
