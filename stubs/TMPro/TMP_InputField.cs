// Stand-in for TextMeshPro's TMP_InputField (outside package, not rebuilt): text that the host types
// character by character through onValidateInput and characterLimit, with onValueChanged on each
// change and onEndEdit when editing ends.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string m_Text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnValidateInput onValidateInput { get; set; }
        public int characterLimit { get; set; }
        public int caretPosition { get; set; }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string input, bool notify)
        {
            input ??= "";
            if (characterLimit > 0 && input.Length > characterLimit) input = input.Substring(0, characterLimit);
            if (input == m_Text) return;
            m_Text = input;
            if (caretPosition > m_Text.Length) caretPosition = m_Text.Length;
            if (notify) onValueChanged.Invoke(m_Text);
        }

        /// <summary>Host: the keyboard types these characters at the caret, as a user would.</summary>
        public void Type(string characters)
        {
            foreach (char typed in characters)
            {
                char c = onValidateInput != null ? onValidateInput(m_Text, caretPosition, typed) : typed;
                if (c == '\0' || (characterLimit > 0 && m_Text.Length >= characterLimit)) continue;
                int at = System.Math.Min(caretPosition, m_Text.Length);
                caretPosition = at + 1;
                SetText(m_Text.Insert(at, c.ToString()), true);
            }
        }

        /// <summary>Ends editing: onEndEdit gets the text.</summary>
        public void DeactivateInputField() => onEndEdit.Invoke(m_Text);
    }
}
