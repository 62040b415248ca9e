using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 自定义提示
    /// A tip shown over the panels: a GameObject under UIRoot named after the tip's type, holding what the tip
    /// builds from the data it is shown with, and a Close button. Closing destroys it and runs the close action.
    /// </summary>
    public abstract class CustomTipBase
    {
        private Action m_OnClose;

        /// <summary>The tip's node under UIRoot.</summary>
        public GameObject Root { get; private set; }

        /// <summary>Builds the tip under UIRoot and shows it.</summary>
        internal void Show(object userData, Action onClose)
        {
            m_OnClose = onClose;
            var uiRoot = GameObject.Find("UIRoot") ?? new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas));
            Root = new GameObject(GetType().Name, typeof(RectTransform), typeof(VerticalLayoutGroup));
            Root.transform.SetParent(uiRoot.transform, false);
            Root.transform.SetAsLastSibling();
            OnShow(userData);
            AddButton("Close", CoreMain.Loc.GS("[Constant.LocStr.Close]"), Close);
        }

        /// <summary>Destroys the tip and runs its close action.</summary>
        public void Close()
        {
            if (Root == null)
            {
                return;
            }
            UnityEngine.Object.Destroy(Root);
            Root = null;
            m_OnClose?.Invoke();
        }

        /// <summary>Fills the tip from the data it is shown with.</summary>
        protected abstract void OnShow(object userData);

        /// <summary>A text node of the tip.</summary>
        protected TextMeshProUGUI AddText(string name, string text)
        {
            var node = new GameObject(name, typeof(RectTransform));
            node.transform.SetParent(Root.transform, false);
            var label = node.AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>A button of the tip labelled label; a click runs action.</summary>
        protected Button AddButton(string name, string label, Action action)
        {
            var node = new GameObject(name, typeof(RectTransform));
            node.transform.SetParent(Root.transform, false);
            var text = new GameObject("Text", typeof(RectTransform));
            text.transform.SetParent(node.transform, false);
            text.AddComponent<TextMeshProUGUI>().text = label;
            var button = node.AddComponent<Button>();
            button.onClick.AddListener(() => action());
            return button;
        }
    }
}
