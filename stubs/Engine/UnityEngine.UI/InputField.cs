// Stand-in for UnityEngine.UI.InputField: a single-line field's text (cut to characterLimit as in Unity) with onValueChanged and onEndEdit; there is no keyboard.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private Graphic m_Placeholder;
        private int m_CharacterLimit;
        private string m_Text = string.Empty;
        private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public Graphic placeholder
        {
            get => m_Placeholder;
            set
            {
                m_Placeholder = value;
                UpdateLabel();
            }
        }

        public string text
        {
            get => m_Text;
            set => SetText(value);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        public int characterLimit
        {
            get => m_CharacterLimit;
            set => m_CharacterLimit = Math.Max(0, value);
        }

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        // Like Unity's SetText: line breaks go in a single-line field; characterLimit cuts the rest.
        private void SetText(string value, bool sendCallback = true)
        {
            if (m_Text == value)
                return;
            value = (value ?? string.Empty).Replace("\0", string.Empty);
            value = value.Replace("\n", string.Empty).Replace("\t", string.Empty);
            m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        // The placeholder shows only while the text is empty.
        private void UpdateLabel()
        {
            if (m_Placeholder != null)
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
    }
}
