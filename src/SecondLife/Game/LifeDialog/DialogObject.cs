using System;
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Game.LifeAudio;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Object = UnityEngine.Object;

namespace SecondLife.Game.LifeDialog
{
    /// <summary>
    /// 对话框
    /// A dialog: the GameObject Dialog with its Title (and the images put after it), then its texts and controls
    /// (Text0, CountControl0, Input0, Image0 ... in the order they were added), then Options with one Button per
    /// option (Option0 ..., the label in its child Text). It waits, inactive and outside UIRoot, until Show has queued it and its turn comes;
    /// then it stands under UIRoot. A dialog that comes up with no option to choose, or whose text asked for
    /// the close icon, also has a Close button. Choosing an option runs its action and, unless the option keeps
    /// the dialog, closes it: the GameObject is destroyed, the destroy action and the Show callback run, and
    /// the next dialog in the queue comes up.
    /// The builders are the extension methods of DialogObjectExtensions.
    /// </summary>
    public class DialogObject
    {
        private readonly GameObject m_GameObject;
        private readonly Dictionary<string, int> m_NodeCounts = new Dictionary<string, int>();
        private readonly int m_AutoCloseSeconds;
        private Action m_TimeOutChoice;
        private Action m_OnDestroy;
        private Action m_Callback;
        private EnumSfxAudio m_SfxAudio;
        private DialogQueue m_Queue;
        private int m_Presentations;
        private bool m_Closed;

        /// <param name="autoCloseSeconds">When above 0, the dialog closes itself that many seconds after it comes
        /// up, choosing its Auto or TimeOut option if it has one.</param>
        internal DialogObject(int autoCloseSeconds)
        {
            m_AutoCloseSeconds = autoCloseSeconds;
            m_GameObject = new GameObject("Dialog", typeof(RectTransform), typeof(VerticalLayoutGroup));
            m_GameObject.SetActive(false);
            Title = AddNode("Title", false).AddComponent<TextMeshProUGUI>();
            var options = new GameObject("Options", typeof(RectTransform), typeof(VerticalLayoutGroup));
            options.transform.SetParent(m_GameObject.transform, false);
            OptionContainer = options.transform;
        }

        /// <summary>Where the texts and controls stand: the dialog's own node.</summary>
        public Transform Content => m_GameObject.transform;

        /// <summary>The node that holds the option buttons, in the order they were added.</summary>
        public Transform OptionContainer { get; }

        /// <summary>The option buttons, in the order they were added.</summary>
        public List<Button> Options { get; } = new List<Button>();

        /// <summary>The answer options of a question dialog, and its confirm option with what confirming does.</summary>
        internal List<Button> AnswerOptions { get; } = new List<Button>();

        internal Button QuestionConfirmButton { get; set; }

        internal Action QuestionConfirmAction { get; set; }

        internal TextMeshProUGUI Title { get; }

        /// <summary>The line above the title (Header), made when it is first asked for.</summary>
        public TextMeshProUGUI HeaderLabel
        {
            get
            {
                if (m_Header == null)
                {
                    m_Header = AddNode("Header", false).AddComponent<TextMeshProUGUI>();
                    m_Header.transform.SetSiblingIndex(Title.transform.GetSiblingIndex());
                }
                return m_Header;
            }
        }

        private TextMeshProUGUI m_Header;

        internal EnumDialogPriorityType Priority { get; private set; }

        internal int ShowOrder { get; set; }

        /// <summary>How many images stand right after the title.</summary>
        internal int ImagesAfterTitle { get; set; }

        /// <summary>Set by a text that asked for the close icon.</summary>
        internal bool CloseIcon { get; set; }

        /// <summary>Set by a text that asked the dialog to close itself once it is typed out.</summary>
        internal bool CloseAfterTypeWord { get; set; }

        /// <summary>The action runs when the dialog closes, however it closes.</summary>
        public void SetCustomAcitonOnDialogDestroy(Action action)
        {
            m_OnDestroy = action;
        }

        /// <summary>
        /// A new node named baseName and a number (Text0, Text1 ...), or baseName itself when numbered is false,
        /// placed after the texts and controls already there and before the options.
        /// </summary>
        internal GameObject AddNode(string baseName, bool numbered = true)
        {
            string name = baseName;
            if (numbered)
            {
                m_NodeCounts.TryGetValue(baseName, out int count);
                m_NodeCounts[baseName] = count + 1;
                name = baseName + count;
            }
            var node = new GameObject(name, typeof(RectTransform));
            node.transform.SetParent(m_GameObject.transform, false);
            if (OptionContainer != null)
            {
                node.transform.SetSiblingIndex(OptionContainer.GetSiblingIndex());
            }
            return node;
        }

        /// <summary>
        /// An option button labelled label under Options. Choosing it runs action, then closes the dialog when
        /// isClose. A TimeOut option is not shown; an Auto or TimeOut option is chosen when the dialog's time
        /// runs out.
        /// </summary>
        internal Button AddOptionButton(string label, Action action, EnumEventType eventType, bool isClose)
        {
            var button = AddButton(OptionContainer, "Option" + Options.Count, label);
            Options.Add(button);
            Action choose = () =>
            {
                action?.Invoke();
                if (isClose)
                {
                    Close();
                }
            };
            button.onClick.AddListener(() => choose());
            if (eventType == EnumEventType.TimeOut)
            {
                button.gameObject.SetActive(false);
            }
            if ((eventType == EnumEventType.Auto || eventType == EnumEventType.TimeOut) && m_TimeOutChoice == null)
            {
                m_TimeOutChoice = choose;
            }
            return button;
        }

        /// <summary>Puts the dialog in the game's dialog queue.</summary>
        internal void Enqueue(EnumDialogPriorityType priority, Action callback, EnumSfxAudio sfxAudio)
        {
            Priority = priority;
            m_Callback = callback;
            m_SfxAudio = sfxAudio;
            m_Queue = App.Make<DialogQueue>();
            m_Queue.Enqueue(this);
        }

        /// <summary>The dialog's turn: it stands on top under UIRoot, sounds the first time and starts its time.</summary>
        internal void Present()
        {
            var root = GameObject.Find("UIRoot");
            if (root == null)
            {
                root = new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas));
            }
            m_GameObject.transform.SetParent(root.transform, false);
            m_GameObject.transform.SetAsLastSibling();
            if ((CloseIcon || !Options.Exists(o => o.gameObject.activeSelf)) && m_GameObject.transform.Find("Close") == null)
            {
                AddButton(m_GameObject.transform, "Close", CoreMain.Loc.GS("[Constant.LocStr.Close]")).onClick.AddListener(Close);
            }
            m_GameObject.SetActive(true);
            m_Presentations++;
            if (m_Presentations == 1)
            {
                App.Make<AudioManager>().Play(m_SfxAudio);
            }
            if (m_AutoCloseSeconds > 0)
            {
                TimeOut(m_Presentations).Forget();
            }
            if (CloseAfterTypeWord)
            {
                CloseAfterTyped().Forget();
            }
        }

        /// <summary>Back to waiting: a dialog of higher rank came up ahead of it.</summary>
        internal void Hide()
        {
            m_GameObject.SetActive(false);
            m_GameObject.transform.SetParent(null, false);
        }

        /// <summary>Closes the dialog without an option (Close).</summary>
        public void DestroyDialog()
        {
            Close();
        }

        /// <summary>Destroys the dialog, runs its destroy action and Show callback, and lets the next one come up.</summary>
        internal void Close()
        {
            if (m_Closed)
            {
                return;
            }
            m_Closed = true;
            m_Queue?.Remove(this);
            Hide();
            Object.Destroy(m_GameObject);
            m_OnDestroy?.Invoke();
            m_Callback?.Invoke();
        }

        /// <summary>The texts are typed out in the frame the dialog comes up; it closes at the end of it.</summary>
        private async UniTaskVoid CloseAfterTyped()
        {
            await UniTask.Yield();
            Close();
        }

        private async UniTaskVoid TimeOut(int presentation)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(m_AutoCloseSeconds));
            if (m_Closed || m_Presentations != presentation || !m_GameObject.activeSelf)
            {
                return;
            }
            if (m_TimeOutChoice != null)
            {
                m_TimeOutChoice();
            }
            else
            {
                Close();
            }
        }

        private static Button AddButton(Transform parent, string name, string label)
        {
            var node = new GameObject(name, typeof(RectTransform));
            node.transform.SetParent(parent, false);
            var text = new GameObject("Text", typeof(RectTransform));
            text.transform.SetParent(node.transform, false);
            text.AddComponent<TextMeshProUGUI>().text = label;
            return node.AddComponent<Button>();
        }
    }
}
