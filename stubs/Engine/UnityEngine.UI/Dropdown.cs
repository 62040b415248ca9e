// Stand-in for UnityEngine.UI.Dropdown: a list of options and the chosen index; onValueChanged fires on change.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class OptionData
        {
            private string m_Text;
            private Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public OptionData(Sprite image)
            {
                m_Image = image;
            }

            public OptionData(string text, Sprite image)
            {
                m_Text = text;
                m_Image = image;
            }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }

            public Sprite image
            {
                get => m_Image;
                set => m_Image = value;
            }
        }

        // Object.Instantiate gives the copy its own list of options, as Unity's serialized copy would.
        [Serializable]
        public class OptionDataList : ICloneOnInstantiate
        {
            private List<OptionData> m_Options = new List<OptionData>();

            public List<OptionData> options
            {
                get => m_Options;
                set => m_Options = value;
            }

            public object CloneForInstantiate()
            {
                var copy = new OptionDataList();
                foreach (var option in m_Options)
                    copy.m_Options.Add(option == null ? null : new OptionData(option.text, option.image));
                return copy;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int m_Value;
        private OptionDataList m_Options = new OptionDataList();
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get => m_Options.options;
            set => m_Options.options = value;
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public int value
        {
            get => m_Value;
            set => Set(value);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        // Like Unity: the index is kept within the options; nothing happens without options or without a change.
        private void Set(int input, bool sendCallback = true)
        {
            if (input == m_Value || options.Count == 0)
                return;
            m_Value = Math.Clamp(input, 0, options.Count - 1);
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Value);
        }

        public void AddOptions(List<OptionData> options) => this.options.AddRange(options);

        public void AddOptions(List<string> options)
        {
            foreach (var text in options)
                this.options.Add(new OptionData(text));
        }

        public void AddOptions(List<Sprite> options)
        {
            foreach (var image in options)
                this.options.Add(new OptionData(image));
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }

        // The list can't be drawn: Show and Hide do nothing; the player sets value to choose.
        public void Show()
        {
        }

        public void Hide()
        {
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        public virtual void OnSubmit(BaseEventData eventData) => Show();
    }
}
