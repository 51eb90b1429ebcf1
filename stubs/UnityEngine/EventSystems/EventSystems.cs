// Stand-in for UnityEngine.EventSystems (Unity UI package, not rebuilt): UIBehaviour and the pointer
// handler interfaces; a pointer event reaches a component through its own handler methods.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>
    /// Unlike Unity's EventSystem, this one dispatches no input events.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
    }

    public class BaseEventData
    {
        /// <summary>
        /// This stub ignores the event system argument, while Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public InputButton button { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit,
        PointerDown,
        PointerUp,
        PointerClick,
        Drag
    }

    /// <summary>Runs its entries' callbacks for the pointer events it receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerUpHandler
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public System.Collections.Generic.List<Entry> triggers { get; set; } = new System.Collections.Generic.List<Entry>();

        /// <summary>
        /// Only PointerUp entries ever run. Unity's EventTrigger also runs the other entry types
        /// through its other handler methods, which this stub does not implement.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
            {
                if (entry.eventID == EventTriggerType.PointerUp) entry.callback.Invoke(eventData);
            }
        }
    }
}
