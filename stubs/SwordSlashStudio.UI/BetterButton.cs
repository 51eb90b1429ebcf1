// Stand-in for the maker's UI library button (outside code, not to be had): a Button whose press
// and select actions are bound and unbound by name. A click selects the button before it presses
// it, as Unity's selection does; a selected button stays selected until UnselectButton.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SwordSlashStudio.UI
{
    public class BetterButton : Button
    {
        private readonly UnityEvent onSelect = new UnityEvent();

        public bool IsSelected { get; private set; }

        public void BindOnPress(UnityAction action) => onClick.AddListener(action);

        public void UnbindOnPress(UnityAction action) => onClick.RemoveListener(action);

        public void BindOnSelect(UnityAction action) => onSelect.AddListener(action);

        /// <summary>Selects the button; the select actions run when it was not selected yet.</summary>
        public void SelectButton()
        {
            if (IsSelected) return;
            IsSelected = true;
            onSelect.Invoke();
        }

        public void UnselectButton() => IsSelected = false;

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) SelectButton();
            base.OnPointerClick(eventData);
        }
    }
}
