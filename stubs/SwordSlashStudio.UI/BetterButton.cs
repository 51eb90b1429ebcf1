// Stand-in for the maker's UI library button (outside code, not to be had): a Button whose press
// actions are bound and unbound by name.
using UnityEngine.Events;
using UnityEngine.UI;

namespace SwordSlashStudio.UI
{
    public class BetterButton : Button
    {
        public void BindOnPress(UnityAction action) => onClick.AddListener(action);

        public void UnbindOnPress(UnityAction action) => onClick.RemoveListener(action);
    }
}
