// Stand-in for UnityEngine.UI.Slider (Unity UI package, not rebuilt): a value clamped to its range
// that raises onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float maxValue
        {
            get => m_MaxValue;
            // Unlike Unity, changing the maximum does not re-clamp the current value here.
            set => m_MaxValue = value;
        }

        public float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (clamped == m_Value) return;
            m_Value = clamped;
            if (notify) onValueChanged.Invoke(clamped);
        }
    }
}
