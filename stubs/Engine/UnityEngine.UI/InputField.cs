// Stand-in for UnityEngine.UI.InputField: its text (validated and cut to characterLimit as in Unity) with onValueChanged and onEndEdit; there is no keyboard.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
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
            Integer,
            Decimal,
            Alphanumeric,
            Name,
            EmailAddress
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

        private Text m_TextComponent;
        private Graphic m_Placeholder;
        private ContentType m_ContentType = ContentType.Standard;
        private InputType m_InputType = InputType.Standard;
        private LineType m_LineType = LineType.SingleLine;
        private CharacterValidation m_CharacterValidation = CharacterValidation.None;
        private int m_CharacterLimit;
        private string m_Text = string.Empty;
        private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private OnValidateInput m_OnValidateInput;

        public Text textComponent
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

        // Like Unity: each content type fixes the line type, input type and validation.
        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    case ContentType.Standard:
                        m_InputType = InputType.Standard;
                        m_CharacterValidation = CharacterValidation.None;
                        break;
                    case ContentType.Autocorrected:
                        m_InputType = InputType.AutoCorrect;
                        m_CharacterValidation = CharacterValidation.None;
                        break;
                    case ContentType.IntegerNumber:
                        SingleLineWith(InputType.Standard, CharacterValidation.Integer);
                        break;
                    case ContentType.DecimalNumber:
                        SingleLineWith(InputType.Standard, CharacterValidation.Decimal);
                        break;
                    case ContentType.Alphanumeric:
                        SingleLineWith(InputType.Standard, CharacterValidation.Alphanumeric);
                        break;
                    case ContentType.Name:
                        SingleLineWith(InputType.Standard, CharacterValidation.Name);
                        break;
                    case ContentType.EmailAddress:
                        SingleLineWith(InputType.Standard, CharacterValidation.EmailAddress);
                        break;
                    case ContentType.Password:
                        SingleLineWith(InputType.Password, CharacterValidation.None);
                        break;
                    case ContentType.Pin:
                        SingleLineWith(InputType.Password, CharacterValidation.Integer);
                        break;
                }
            }
        }

        private void SingleLineWith(InputType inputType, CharacterValidation validation)
        {
            m_LineType = LineType.SingleLine;
            m_InputType = inputType;
            m_CharacterValidation = validation;
        }

        public LineType lineType
        {
            get => m_LineType;
            set
            {
                m_LineType = value;
                if (value != LineType.SingleLine && m_ContentType != ContentType.Standard && m_ContentType != ContentType.Autocorrected)
                    m_ContentType = ContentType.Standard;
            }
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

        public OnValidateInput onValidateInput
        {
            get => m_OnValidateInput;
            set => m_OnValidateInput = value;
        }

        // There is no on-screen keyboard: the field never holds the focus.
        public bool isFocused => false;

        public void ActivateInputField()
        {
        }

        public void DeactivateInputField()
        {
        }

        // Like Unity's SetText: line breaks go in a single-line field; with a validation (or onValidateInput) each
        // character passes through it; characterLimit cuts the rest.
        private void SetText(string value, bool sendCallback = true)
        {
            if (m_Text == value)
                return;
            value = (value ?? string.Empty).Replace("\0", string.Empty);
            if (m_LineType == LineType.SingleLine)
                value = value.Replace("\n", string.Empty).Replace("\t", string.Empty);
            if (m_OnValidateInput != null || m_CharacterValidation != CharacterValidation.None)
            {
                var validator = m_OnValidateInput ?? Validate;
                string result = string.Empty;
                int count = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
                for (int i = 0; i < count; i++)
                {
                    char c = validator(result, result.Length, value[i]);
                    if (c != 0)
                        result += c;
                }
                m_Text = result;
            }
            else
            {
                m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
            }
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        // The character checks of Unity's validations, simplified for Name and EmailAddress.
        protected char Validate(string text, int pos, char ch)
        {
            switch (m_CharacterValidation)
            {
                case CharacterValidation.None:
                    return ch;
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
                    return char.IsAsciiLetterOrDigit(ch) ? ch : '\0';
                case CharacterValidation.Name:
                    if (char.IsLetter(ch))
                        return pos == 0 || text[pos - 1] == ' ' ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
                    if (ch == ' ' || ch == '\'')
                        return pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'' ? ch : '\0';
                    return '\0';
                case CharacterValidation.EmailAddress:
                    if (char.IsAsciiLetterOrDigit(ch))
                        return ch;
                    if (ch == '@')
                        return text.Contains("@") ? '\0' : ch;
                    if ("!#$%&'*+-/=?^_`{|}~".IndexOf(ch) >= 0)
                        return ch;
                    return ch == '.' && pos > 0 && text[pos - 1] != '.' ? ch : '\0';
            }
            return ch;
        }

        // The label shows the text (asterisks for passwords); the placeholder shows only while it is empty.
        private void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = m_InputType == InputType.Password ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null)
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
    }
}
