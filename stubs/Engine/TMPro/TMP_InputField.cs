// Stand-in for TMPro.TMP_InputField: a single-line Selectable that holds the typed text (only an integer for IntegerNumber,
// cut to characterLimit), shows its placeholder while empty and fires onValueChanged and onEndEdit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType
        {
            Standard = 0,
            IntegerNumber = 2
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = string.Empty;

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set
            {
                m_Placeholder = value;
                UpdateLabel();
            }
        }

        /// <summary>IntegerNumber lets through only what an integer may hold, as typed characters are checked; the text already there stays.</summary>
        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                UpdateLabel();
            }
        }

        /// <summary>The most characters the field takes; 0 is no limit. Text set later is cut to it.</summary>
        public int characterLimit
        {
            get => m_CharacterLimit;
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                UpdateLabel();
            }
        }

        public bool readOnly
        {
            get => m_ReadOnly;
            set => m_ReadOnly = value;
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

        /// <summary>
        /// Stand-in for a person typing: when the field takes input, its text is replaced by value
        /// (checked and limited as typed characters are), then editing ends, each step firing its
        /// event as in Unity.
        /// </summary>
        public void TypeText(string value)
        {
            if (!IsActive() || !IsInteractable() || m_ReadOnly)
                return;
            SetText(value, true);
            m_OnEndEdit.Invoke(m_Text);
        }

        // Line breaks and tabs go (the field is single-line); the rest is checked as if typed, up to the limit.
        protected void SetText(string value, bool sendCallback)
        {
            value = (value ?? string.Empty).Replace("\0", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
            int count = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
            string result;
            if (m_ContentType == ContentType.IntegerNumber)
            {
                // Digits, and a minus sign only as the first character.
                result = string.Empty;
                for (int i = 0; i < count; i++)
                {
                    char c = value[i];
                    if ((c >= '0' && c <= '9') || (c == '-' && result.Length == 0))
                        result += c;
                }
            }
            else
            {
                result = value.Substring(0, count);
            }
            if (result == m_Text)
                return;
            m_Text = result;
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        // Shows the placeholder when the text is empty.
        protected void UpdateLabel()
        {
            if (m_Placeholder != null)
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
    }
}
