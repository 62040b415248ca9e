// Stand-in for TMPro.TMP_Dropdown: a Selectable with a list of options (in a placeholder, those of the prefab's view) and a chosen value; tapping it shows one Toggle per option, and choosing one sets the value and fires onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }
        }

        // The options live in their own object so that Object.Instantiate gives the copy its own list.
        [Serializable]
        public class OptionDataList : ICloneOnInstantiate
        {
            [SerializeField] private List<OptionData> m_Options = new List<OptionData>();

            public List<OptionData> options
            {
                get => m_Options;
                set => m_Options = value;
            }

            public object CloneForInstantiate()
            {
                var copy = new OptionDataList();
                foreach (OptionData o in m_Options)
                    copy.m_Options.Add(new OptionData(o.text));
                return copy;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        private GameObject m_Dropdown;

        public List<OptionData> options
        {
            get => m_Options.options;
            set
            {
                m_Options.options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public int value
        {
            get => m_Value;
            set => SetValue(value, true);
        }

        public void SetValueWithoutNotify(int input)
        {
            SetValue(input, false);
        }

        // Like Unity: no change (and no event) for the same value or while there are no options.
        private void SetValue(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0)
                return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Value);
        }

        protected override void Awake()
        {
            base.Awake();
            // The default TMP dropdown shows its caption in a child named "Label"; a placeholder prefab has it too.
            if (m_CaptionText == null)
            {
                Transform label = transform.Find("Label");
                if (label != null)
                    m_CaptionText = label.GetComponent<TextMeshProUGUI>();
            }
            RefreshShownValue();
        }

        private void RefreshShownValue()
        {
            OptionData data = m_Value >= 0 && options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
            if (m_CaptionText != null)
                m_CaptionText.text = data != null && data.text != null ? data.text : string.Empty;
        }

        // A dropdown of a placeholder prefab has the options of the prefab's view.
        internal override void OnPlaceholderAdded()
        {
            List<string> texts = PrefabViews.Texts(transform);
            if (texts != null)
                AddOptions(texts.ConvertAll(text => new OptionData(text)));
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        /// <summary>
        /// Opens the list: a child "DropdownList" holding "Item0", "Item1" ... each a Toggle (on for
        /// the current value) with a text child "Label". Tapping an item chooses it and closes the list.
        /// </summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null)
                return;
            m_Dropdown = NewNode("DropdownList", transform);
            for (int i = 0; i < options.Count; i++)
            {
                GameObject item = NewNode("Item" + i, m_Dropdown.transform);
                NewNode("Label", item.transform).AddComponent<TextMeshProUGUI>().text = options[i].text ?? string.Empty;
                var toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == m_Value;
                int index = i;
                toggle.onValueChanged.AddListener(_ => OnSelectItem(index));
            }
        }

        public void Hide()
        {
            if (m_Dropdown == null)
                return;
            GameObject list = m_Dropdown;
            m_Dropdown = null;
            list.SetActive(false);
            Destroy(list);
        }

        private void OnSelectItem(int index)
        {
            value = index;
            Hide();
        }

        private static GameObject NewNode(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
        }
    }
}
