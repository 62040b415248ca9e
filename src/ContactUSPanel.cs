/*
 * Shows a contact panel: child widgets are bound by hierarchy path, buttons are wired once in
 * OnInit, and each open fades the panel in. Submit validates the typed text, clears the field and
 * shows a received notice. Text starting with "##" also hands the event store's database path,
 * current world ID and the text to CustomHelper.SendEmail. The other buttons open a web page, copy
 * a fixed string to the clipboard with a notice, or call CustomHelper.Jump2TapTap.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.Game;
using SecondLife.Game.LifeAudio;
using SecondLife;
using SecondLife.Data;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeDatabase;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Helper;
using static SecondLife.Data.Life;
using SecondLife.UI;
using System;
using UnityEngine;
using TMPro;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.Implement;
using WingjoyEventSource.Runtime.API;
using static Wingjoy.Framework.Runtime.CoreMain;

namespace HotFixUIForm
{
    /// <summary>
    /// 联系我们面板
    /// </summary>
    [UIPrefabName(Name = "ContactUSPanel")]
    public class ContactUSPanel : UIFormBase
    {
        #region UI控件脚本

        [SerializeField] private TMPro.TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        [SerializeField] private TMPro.TextMeshProUGUI m_InfoLabel0TextMeshProUGUI;
        [SerializeField] private UnityEngine.UI.Button m_OpenWebButton;
        [SerializeField] private TMPro.TextMeshProUGUI m_InfoLabel1TextMeshProUGUI;
        [SerializeField] private UnityEngine.UI.Button m_OpenCopyQQNubButton;
        [SerializeField] private TMPro.TextMeshProUGUI m_InfoLabel2TextMeshProUGUI;
        [SerializeField] private UnityEngine.UI.Button m_OpenScoreButton;
        [SerializeField] private TMPro.TextMeshProUGUI m_InfoLabel3TextMeshProUGUI;
        [SerializeField] private TMPro.TextMeshProUGUI m_VersionLabelTextMeshProUGUI;
        [SerializeField] private TMPro.TMP_InputField m_InputFieldTMP_InputField;
        [SerializeField] private UnityEngine.UI.Button m_SubButtonButton;
        [SerializeField] private UnityEngine.UI.Button m_ButtonCloseButton;
        /// <summary>
        /// Each field is bound by a path relative to this form's Transform, so the paths must match
        /// the prefab. If one is missing, Transform.Find returns null and the GetComponent call on
        /// it throws. OnInit reads these fields, so they must be bound by then.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();

            m_TitleLabelTextMeshProUGUI = Transform.Find("BgRoot/TitleLabel").GetComponent<TMPro.TextMeshProUGUI>();

            m_InfoLabel0TextMeshProUGUI = Transform.Find("BgRoot/InfoLabel0").GetComponent<TMPro.TextMeshProUGUI>();

            // The three action buttons are children of their info labels, while the close button
            // is looked up outside BgRoot.
            m_OpenWebButton = Transform.Find("BgRoot/InfoLabel0/OpenWeb").GetComponent<UnityEngine.UI.Button>();

            m_InfoLabel1TextMeshProUGUI = Transform.Find("BgRoot/InfoLabel1").GetComponent<TMPro.TextMeshProUGUI>();

            m_OpenCopyQQNubButton = Transform.Find("BgRoot/InfoLabel1/OpenCopyQQNub").GetComponent<UnityEngine.UI.Button>();

            m_InfoLabel2TextMeshProUGUI = Transform.Find("BgRoot/InfoLabel2").GetComponent<TMPro.TextMeshProUGUI>();

            m_OpenScoreButton = Transform.Find("BgRoot/InfoLabel2/OpenScore").GetComponent<UnityEngine.UI.Button>();

            m_InfoLabel3TextMeshProUGUI = Transform.Find("BgRoot/InfoLabel3").GetComponent<TMPro.TextMeshProUGUI>();

            m_VersionLabelTextMeshProUGUI = Transform.Find("BgRoot/VersionLabel").GetComponent<TMPro.TextMeshProUGUI>();

            m_InputFieldTMP_InputField = Transform.Find("BgRoot/SubBg/InputField").GetComponent<TMPro.TMP_InputField>();

            m_SubButtonButton = Transform.Find("BgRoot/SubButton").GetComponent<UnityEngine.UI.Button>();

            m_ButtonCloseButton = Transform.Find("ButtonClose").GetComponent<UnityEngine.UI.Button>();
        }

        public override void InitSubUIGroup(System.Object userData)
        {
            base.InitSubUIGroup(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        public override void OpenSubUIGroup(System.Object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }
        #endregion

        //界面初始化时调用（仅一次）
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The label is a localized prefix with Application.version appended directly, with no
            // separator added here.
            m_VersionLabelTextMeshProUGUI.text = Loc.GS("[ContactUSPanel.VersionNum]") + Application.version;
            CustomHelper.AddListenerWithAudio(m_ButtonCloseButton, () =>
            {
                // Clearing before closing keeps unsent text from showing up again, because this
                // wiring runs only once.
                m_InputFieldTMP_InputField.text = null;
                CoreHotFix.UI.Close(this);
            });
            CustomHelper.AddListenerWithAudio(m_SubButtonButton, () =>
            {
                // CheckInput receives the text, the dialog title, a limit of 60 paired with the
                // over-length message, and the empty-input message. On failure the field is
                // cleared and nothing is sent or acknowledged.
                var isPass = CustomHelper.CheckInput(m_InputFieldTMP_InputField.text,
                    Loc.GS("[ContactUSPanel.SuggestionsT]"), 60, Loc.GS("[ContactUSPanel.Max60Char]"),
                    Loc.GS("[ContactUSPanel.PutContentPle]"));
                if (!isPass)
                {
                    m_InputFieldTMP_InputField.text = string.Empty;
                    return;
                }

                var preContent = m_InputFieldTMP_InputField.text;
                // Only text starting with "##" takes this branch. Any other accepted text goes
                // straight to the acknowledgement below and is not passed on anywhere in this
                // method.
                if (preContent.StartsWith("##"))
                {
                    // This branch requires the registered IEventStore to be an SQLLiteEventStore,
                    // since the as cast yields null otherwise.
                    var store = App.Make<IEventStore>() as SQLLiteEventStore;
                    // Release runs before the send starts and InitClient right after it.
                    // SendEmail's task is discarded with Forget, so InitClient runs as soon as the
                    // task is returned, not when the send completes.
                    store.Release();
                    CustomHelper.SendEmail(SQLLiteEventStore.SaveDBPath,  store.CurrentWorldID, preContent).Forget();
                    store.InitClient();
                }

                // Both accepted paths end here: the field is emptied and a high-priority notice
                // with the Notice sound confirms receipt.
                m_InputFieldTMP_InputField.text = string.Empty;
                DialogFactory.Dialog().SetTitle(Loc.GS("[ContactUSPanel.SuggestionsT]"))
                    .AddText(Loc.GS("[ContactUSPanel.Received]"))
                    .Show(
                        EnumDialogPriorityType.High, null, EnumSfxAudio.Notice
                    );
            });
            // These three buttons use onClick.AddListener directly, rather than
            // CustomHelper.AddListenerWithAudio like close and submit.
            m_OpenWebButton.onClick.AddListener(() => { Application.OpenURL("http://www.studio.example/"); });
            m_OpenScoreButton.onClick.AddListener(() => { CustomHelper.Jump2TapTap(); });
            m_OpenCopyQQNubButton.onClick.AddListener(() =>
            {
                // Overwrites the system clipboard with a fixed string before the confirmation
                // dialog is shown.
                GUIUtility.systemCopyBuffer = "100000000";
                DialogFactory.Dialog().SetTitle(Loc.GS("[ContactUSPanel.QQqunT]"))
                    .AddText(Loc.GS("[ContactUSPanel.CopyQQqun]"))
                    .Show(
                        EnumDialogPriorityType.High, null, EnumSfxAudio.Notice
                    );
            });
        }

        //界面打开时调用
        public override async void OnOpen(object userData)
        {
            // Because OnOpen is async void, control returns to the caller once ShowFade starts
            // awaiting, and nothing waits for the fade to finish.
            base.OnOpen(userData);
            await UIAnim.ShowFade(GameObject);
        }
    }
}
