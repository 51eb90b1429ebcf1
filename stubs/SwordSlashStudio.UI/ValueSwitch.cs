// Stand-in for the maker's UI library value switch (outside code, not to be had): steps through a
// serialized list of string values with its previous and next arrows, wrapping at the ends, and
// tells OnValueChanged the value it lands on.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SwordSlashStudio.UI
{
    public class ValueSwitch : MonoBehaviour
    {
        public class ValueChangedEvent : UnityEvent<string>
        {
        }

        [SerializeField] private List<string> values = new List<string>();
        [SerializeField] private int index;

        public ValueChangedEvent OnValueChanged { get; } = new ValueChangedEvent();

        public string Value => values.Count > 0 ? values[index] : null;

        /// <summary>Shows that value and tells the listeners; a value not in the list is ignored.</summary>
        public void SetValueByString(string value)
        {
            int at = values.IndexOf(value);
            if (at < 0) return;
            index = at;
            OnValueChanged.Invoke(values[index]);
        }

        /// <summary>The next arrow's press.</summary>
        public void Next() => Step(1);

        /// <summary>The previous arrow's press.</summary>
        public void Previous() => Step(-1);

        private void Step(int by)
        {
            if (values.Count == 0) return;
            index = (index + by + values.Count) % values.Count;
            OnValueChanged.Invoke(values[index]);
        }
    }
}
