// Stand-in for the maker's UI library button (outside code, not to be had): a Button with press
// (pointer down), select, drag and release (pointer up) actions bound by name. A press selects the
// button first, as Unity's selection does; a selected button stays selected until UnselectButton.
// Its select and unselect events are the ones its inspector shows.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SwordSlashStudio.UI
{
    public class BetterButton : Button, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        private readonly UnityEvent onPress = new UnityEvent();
        private readonly UnityEvent onSelect = new UnityEvent();
        private readonly UnityEvent onUnselect = new UnityEvent();
        private readonly UnityEvent onDrag = new UnityEvent();
        private readonly UnityEvent onRelease = new UnityEvent();

        public bool IsSelected { get; private set; }

        public UnityEvent OnSelected => onSelect;

        public UnityEvent OnUnselected => onUnselect;

        public void BindOnPress(UnityAction action) => onPress.AddListener(action);

        public void UnbindOnPress(UnityAction action) => onPress.RemoveListener(action);

        public void BindOnSelect(UnityAction action) => onSelect.AddListener(action);

        public void BindOnDrag(UnityAction action) => onDrag.AddListener(action);

        public void BindOnRelease(UnityAction action) => onRelease.AddListener(action);

        /// <summary>Selects the button and runs its select actions.</summary>
        public void SelectButton()
        {
            IsSelected = true;
            onSelect.Invoke();
        }

        public void UnselectButton()
        {
            if (!IsSelected) return;
            IsSelected = false;
            onUnselect.Invoke();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            SelectButton();
            onPress.Invoke();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onDrag.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onRelease.Invoke();
        }
    }
}
