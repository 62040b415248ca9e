// Stand-in for TMPro.TMP_InputField: a Selectable that holds the typed text, validates and limits it, shows it in its text component and fires its events.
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
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        public enum InputType
        {
            Standard,
            AutoCorrect,
            Password
        }

        public enum CharacterValidation
        {
            None,
            Digit,
            Integer,
            Decimal,
            Alphanumeric,
            Name,
            Regex,
            EmailAddress,
            CustomValidator
        }

        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private InputType m_InputType = InputType.Standard;
        [SerializeField] private char m_AsteriskChar = '*';
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private OnValidateInput m_OnValidateInput;
        [SerializeField] protected string m_Text = string.Empty;
        private int m_CaretPosition;

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        public TMP_Text textComponent
        {
            get => m_TextComponent;
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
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

        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                EnforceContentType();
            }
        }

        public InputType inputType
        {
            get => m_InputType;
            set
            {
                m_InputType = value;
                m_ContentType = ContentType.Custom;
            }
        }

        public LineType lineType
        {
            get => m_LineType;
            set
            {
                m_LineType = value;
                if (m_ContentType != ContentType.Standard && m_ContentType != ContentType.Autocorrected)
                    m_ContentType = ContentType.Custom;
            }
        }

        public CharacterValidation characterValidation
        {
            get => m_CharacterValidation;
            set
            {
                m_CharacterValidation = value;
                m_ContentType = ContentType.Custom;
            }
        }

        public char asteriskChar
        {
            get => m_AsteriskChar;
            set
            {
                m_AsteriskChar = value;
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

        // No keyboard focus here: the field is typed into as a whole (see TypeText).
        public bool isFocused => false;

        public int caretPosition
        {
            get => m_CaretPosition;
            set => m_CaretPosition = Math.Max(0, Math.Min(value, m_Text.Length));
        }

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public SubmitEvent onSubmit
        {
            get => m_OnSubmit;
            set => m_OnSubmit = value;
        }

        public SelectionEvent onSelect
        {
            get => m_OnSelect;
            set => m_OnSelect = value;
        }

        public SelectionEvent onDeselect
        {
            get => m_OnDeselect;
            set => m_OnDeselect = value;
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public OnValidateInput onValidateInput
        {
            get => m_OnValidateInput;
            set => m_OnValidateInput = value;
        }

        public void ActivateInputField()
        {
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
        }

        /// <summary>
        /// Stand-in for a person typing: when the field takes input, it is selected, its text is
        /// replaced by value (validated and limited as typed characters are), then editing ends and
        /// the text is submitted, each step firing its event as in Unity.
        /// </summary>
        public void TypeText(string value)
        {
            if (!IsActive() || !IsInteractable() || m_ReadOnly)
                return;
            m_OnSelect.Invoke(m_Text);
            SetText(value, true);
            m_CaretPosition = m_Text.Length;
            m_OnEndEdit.Invoke(m_Text);
            m_OnSubmit.Invoke(m_Text);
            m_OnDeselect.Invoke(m_Text);
        }

        protected void SetText(string value, bool sendCallback)
        {
            value = (value ?? string.Empty).Replace("\0", string.Empty);
            if (m_LineType == LineType.SingleLine)
                value = value.Replace("\n", string.Empty).Replace("\t", string.Empty);
            string result;
            if (m_OnValidateInput != null || m_CharacterValidation != CharacterValidation.None)
            {
                // Each character goes through the validator as if typed, up to the limit.
                result = string.Empty;
                OnValidateInput validate = m_OnValidateInput ?? Validate;
                int count = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
                for (int i = 0; i < count; i++)
                {
                    char c = validate(result, result.Length, value[i]);
                    if (c != 0)
                        result += c;
                }
            }
            else
            {
                result = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
            }
            if (result == m_Text)
                return;
            m_Text = result;
            if (m_CaretPosition > m_Text.Length)
                m_CaretPosition = m_Text.Length;
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        protected char Validate(string text, int pos, char ch)
        {
            switch (m_CharacterValidation)
            {
                case CharacterValidation.Digit:
                    return ch >= '0' && ch <= '9' ? ch : '\0';
                case CharacterValidation.Integer:
                    if (ch >= '0' && ch <= '9')
                        return ch;
                    return ch == '-' && pos == 0 && !text.Contains("-") ? ch : '\0';
                case CharacterValidation.Decimal:
                    if (ch >= '0' && ch <= '9')
                        return ch;
                    if (ch == '-' && pos == 0 && !text.Contains("-"))
                        return ch;
                    return (ch == '.' || ch == ',') && !text.Contains(".") && !text.Contains(",") ? ch : '\0';
                case CharacterValidation.Alphanumeric:
                    return (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') ? ch : '\0';
                case CharacterValidation.Name:
                    if (char.IsLetter(ch))
                        return ch;
                    return (ch == ' ' || ch == '\'') && pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'' ? ch : '\0';
                case CharacterValidation.EmailAddress:
                    return char.IsLetterOrDigit(ch) || "!#$%&'*+-/=?^_`{|}~@.".IndexOf(ch) >= 0 ? ch : '\0';
                default:
                    return ch;
            }
        }

        private void EnforceContentType()
        {
            switch (m_ContentType)
            {
                case ContentType.Standard:
                case ContentType.Autocorrected:
                    m_InputType = m_ContentType == ContentType.Standard ? InputType.Standard : InputType.AutoCorrect;
                    m_CharacterValidation = CharacterValidation.None;
                    break;
                case ContentType.IntegerNumber:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Standard;
                    m_CharacterValidation = CharacterValidation.Integer;
                    break;
                case ContentType.DecimalNumber:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Standard;
                    m_CharacterValidation = CharacterValidation.Decimal;
                    break;
                case ContentType.Alphanumeric:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Standard;
                    m_CharacterValidation = CharacterValidation.Alphanumeric;
                    break;
                case ContentType.Name:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Standard;
                    m_CharacterValidation = CharacterValidation.Name;
                    break;
                case ContentType.EmailAddress:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Standard;
                    m_CharacterValidation = CharacterValidation.EmailAddress;
                    break;
                case ContentType.Password:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Password;
                    m_CharacterValidation = CharacterValidation.None;
                    break;
                case ContentType.Pin:
                    m_LineType = LineType.SingleLine;
                    m_InputType = InputType.Password;
                    m_CharacterValidation = CharacterValidation.Digit;
                    break;
            }
            UpdateLabel();
        }

        // Shows the text (masked for passwords) in the text component, and the placeholder when empty.
        protected void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
            if (m_Placeholder != null)
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
    }
}
