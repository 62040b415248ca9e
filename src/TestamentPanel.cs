/*
 * Shows who inherits the current life's money and lets the player pick a beneficiary or fall back
 * to the default rule. Opening the form validates Life.CurrentLife.TestamentID, then draws either
 * the no-beneficiary state or the rule text and name through ApplyRule. The button opens a dialog
 * listing candidates from Life.GetTestamentList, where a null entry represents the default rule.
 * The toggle last switched on sets the value that the OK option hands to ChooseTestament.
 * ChooseTestament resolves a null pick to a close relative, stores the choice through
 * Life.ChangeTestamentPlayer, writes a history record and redraws the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Abstract;
using WingjoyUtility.Runtime;
using static Wingjoy.Framework.Runtime.HotFix.CoreHotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using UI = Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "TestamentPanel")]
    public class TestamentPanel : UIFormBase
    {
        /// <summary>
        /// Resolved from the App container on every access rather than cached in a field.
        /// </summary>
        private IRepository Repository => App.Make<IRepository>();

        [SerializeField] private TextMeshProUGUI m_RuleTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_BenefitPersonTextMeshProUGUI;
        [SerializeField] private Button m_TestamentBtnAreaButton;
        [SerializeField] private TextMeshProUGUI m_TestamentLabelTextMeshProUGUI;
        [SerializeField] private Button m_ReturnButton;
        public override void InstallField()
        {
            base.InstallField();
            m_RuleTextMeshProUGUI = Transform.Find("Root/Rule").GetComponent<TextMeshProUGUI>();
            m_BenefitPersonTextMeshProUGUI = Transform.Find("Root/BenefitPerson").GetComponent<TextMeshProUGUI>();
            m_TestamentBtnAreaButton = Transform.Find("Root/TestamentBg/TestamentBtnArea").GetComponent<Button>();
            m_TestamentLabelTextMeshProUGUI = Transform.Find("Root/TestamentBg/TestamentLabel").GetComponent<TextMeshProUGUI>();
            m_ReturnButton = Transform.Find("Root/Return").GetComponent<Button>();
        }

        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);

        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);

        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Registered once in OnInit, so repeated opens do not add more close handlers to the
            // return button.
            m_ReturnButton.AddReturnListenerWithAudio(() => UI.Close(this), GameObject);
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The texts are filled synchronously before the fade starts, so the panel fades in
            // already showing the current values.
            RereshUI();
            await UIAnim.ShowFade(GameObject);
        }

        private void RereshUI()
        {
            int currentTestamentID = Life.CurrentLife.TestamentID;

            LifePlayer benefitPlayer = Repository.Get<LifePlayer>(currentTestamentID);

            // A stored ID that matches no player, or that matches the player or their spouse, is
            // not a valid heir and is reset to 0, which the next check treats as having no
            // beneficiary.
            if (benefitPlayer == null || benefitPlayer.Appellation == EnumAppellation.Self ||
                benefitPlayer.Appellation == EnumAppellation.Spouse)
            {
                Life.CurrentLife.TestamentID = 0;
            }

            if (Life.CurrentLife.TestamentID == 0)
            {
                NobenefitPlayer();
                return;
            }

            // Looked up again through CustomHelper.FindPlayer by ID rather than reusing
            // benefitPlayer from the repository.
            LifePlayer benefitPlayerShow = CustomHelper.FindPlayer(p => p.ID == Life.CurrentLife.TestamentID);
            ApplyRule(benefitPlayerShow);
            m_TestamentLabelTextMeshProUGUI.text = "[TestamentPanel.Modify]".GS(); // 修改
            m_TestamentBtnAreaButton.AddListenerWithAudio(() =>
            {
                ShowTestament();
            });
        }

        private void NobenefitPlayer()
        {
            m_RuleTextMeshProUGUI.text = "[TestamentPanel.DecideNull]".GS();//还未决定受益人
            m_BenefitPersonTextMeshProUGUI.gameObject.SetActive(false);//指定隐藏
            m_TestamentLabelTextMeshProUGUI.text = "[TestamentPanel.Decide]".GS();//决定
            m_TestamentBtnAreaButton.AddListenerWithAudio(() =>
            {
                ShowTestament();
            });
        }

        /// <summary>
        /// In default-rule mode, a TestamentID of 0 shows the no-member text and benefitPlayer is
        /// not read. In every other case benefitPlayer must be non-null, because its appellation
        /// name is appended to the beneficiary label.
        /// </summary>
        private void ApplyRule(LifePlayer benefitPlayer)
        {
            m_BenefitPersonTextMeshProUGUI.gameObject.SetActive(true);//指定受益人显示
            if (Life.CurrentLife.IsTestamentDefaultRule)//默认遗嘱分配规则
            {
                m_RuleTextMeshProUGUI.text = "[TestamentPanel.Default]".GS();//如果在生前去世，现有的金钱财产会由以下人平分
                if (Life.CurrentLife.TestamentID == 0)
                {
                    m_BenefitPersonTextMeshProUGUI.text = "[TestamentPanel.NoMember]".GS();//受益人：无有效成员
                }
                else
                {
                    m_BenefitPersonTextMeshProUGUI.text = "[TestamentPanel.Beneficiary]".GS() + " " + benefitPlayer.GetAppellationName();//受益人：
                }
            }
            else//个人遗嘱分配规则
            {
                m_RuleTextMeshProUGUI.text = "[TestamentPanel.SelfDefault]".GS();//如果在生前去世，现有的金钱财产会由
                m_BenefitPersonTextMeshProUGUI.text = "[TestamentPanel.Beneficiary]".GS() + " " + benefitPlayer.GetAppellationName();
            }
        }

        /// <summary>
        /// 显示遗嘱
        /// </summary>
        private async void ShowTestament()
        {
            // allPerson may include a null entry, which becomes the default-rule option instead of
            // a person.
            List<LifePlayer> allPerson = Life.GetTestamentList(LifePlayer.SelfPlayer);
            // beneficiary starts as the stored heir and is captured by each toggle listener and by
            // the OK option, so it holds the latest selection when OK is pressed.
            LifePlayer beneficiary = Repository.Get<LifePlayer>(Life.CurrentLife.TestamentID);
            ScrollRect selection = UnityEngine.Object
                .Instantiate(Singleton<DialogPrefabs>.Instance.Selection)
                .GetComponent<ScrollRect>(); //选择框
            ToggleGroup toggleGroup = selection.gameObject.GetComponent<ToggleGroup>();
            // Collects one camera-release call for each person whose model is rendered, and is
            // invoked when the dialog is destroyed.
            Action RecycleCamCallback = null;
            Toggle defaultToggle = null;

            foreach (var person in allPerson)
            {
                var toggle = UnityEngine
                    .Object
                    .Instantiate(Singleton<DialogPrefabs>.Instance.PersonChoice, selection.content); //头像
                toggle.group = toggleGroup;
                var raw = toggle.transform.Find("HeadMask/RawImage").GetComponent<RawImage>();
                var d = toggle.transform.Find("Default").GetComponent<RawImage>();
                var str = string.Empty;

                if (person == null)//空选项
                {
                    // The default-rule branch below reads defaultToggle, so when the default rule
                    // is active the null entry has to come earlier in allPerson than the stored
                    // heir.
                    defaultToggle = toggle;
                    raw.gameObject.SetActive(false);
                    d.gameObject.SetActive(true);
                    str = "[Property.TestamentDefault]".GS();//系统默认规则
                    toggle.transform.Find("AgeBg/Age").gameObject.SetActive(false);
                }
                else
                {
                    d.gameObject.SetActive(false);
                    // Models load one at a time inside the loop, so the dialog is built only after
                    // every person's model has been awaited.
                    var model = await SecondLife.Game.LifeModel.ModelFactory.GetUIModel(person);
                    var modelData = model;
                    CustomHelper.SetCameraRT(modelData, EnumPlayerModelCamera.UI_Main, raw);
                    // modelData is a per-iteration local, so each queued callback releases the
                    // camera of its own model.
                    RecycleCamCallback += () => modelData.RecycleCamera(EnumPlayerModelCamera.UI_Main);
                    str = $"{person.GetAppellationDescribe()} {person.FullName}";
                    toggle.transform.Find("AgeBg/Age").GetComponent<TextMeshProUGUI>().text = person.Age.Value.ToString();
                }

                toggle.transform.Find("ApplationRoot/Applation").GetComponent<TextMeshProUGUI>().text = str;

                // Only a toggle turning on writes beneficiary; turning one off leaves the previous
                // value in place.
                toggle.onValueChanged.AddListener(arg0 =>
                {
                    if (arg0)
                        beneficiary = person;
                });

                // Preselects the option for the stored heir. Example: the stored heir is a son and
                // IsTestamentDefaultRule is true, so the default toggle is switched on instead of
                // the son's. Its listener then sets beneficiary to null, and pressing OK sends
                // null to ChooseTestament for automatic selection.
                if (beneficiary == person)
                {
                    if (beneficiary == null)
                    {
                        toggle.isOn = true;
                    }
                    else if (Life.CurrentLife.IsTestamentDefaultRule)
                    {
                        defaultToggle.isOn = true;
                    }
                    else
                    {
                        toggle.isOn = true;
                    }
                }
            }

            // The OK callback reads beneficiary at the moment it is clicked, not when the dialog
            // is built.
            DialogObject testamentDialog = DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Selection)
               .SetTitle("[Property.TestamentTitle]".GS())//您确定要指定遗嘱吗？
               .AddText("[Property.TestamentContent]".GS())
               .AddOption(
                   Constant.LocStr.OK,
                   () => { ChooseTestament(beneficiary); })//确定
               .AddOption(Constant.LocStr.LetMeThink)//让我想想
               .Show(EnumDialogPriorityType.Mid);

            // The selection list is moved into the dialog only after Show returns the dialog
            // object that owns Content.
            selection.transform.SetParent(testamentDialog.Content);
            // Releases every queued model camera when the dialog is destroyed, so the previews
            // stay rendered for the dialog's lifetime.
            testamentDialog.SetCustomAcitonOnDialogDestroy(() => { RecycleCamCallback?.Invoke(); });
        }

        /// <summary>
        ///选择遗嘱
        /// </summary>
        /// <param name="beneficiary"></param>
        private void ChooseTestament(LifePlayer beneficiary)
        {
            // A null beneficiary means the default rule was chosen, and the flag records that the
            // heir below was picked automatically.
            var autoChoosePossibleBeneficiary = false;
            if (beneficiary == null)
            {
                autoChoosePossibleBeneficiary = true;
                LifePlayer self = LifePlayer.SelfPlayer;
                List<LifePlayer> children = self.Children;
                // Order of preference: a living lover whose appellation is Husband or Wife, then
                // the eldest living child, then a living father, then a living mother. Example: a
                // dead wife and living children aged 8 and 15 give the 15-year-old.
                if (self != null && self.LoverID != 0 && !self.Lover.IsDead &&
                    (self.Lover.Appellation == EnumAppellation.Husband || self.Lover.Appellation == EnumAppellation.Wife))
                {
                    beneficiary = self.Lover;
                }
                else if (children.Any(c => !c.IsDead))
                {
                    // Living children are sorted by age, so the eldest living child is chosen.
                    beneficiary = children.Where(c => !c.IsDead).OrderByDescending(o => o.Age.Value).ToList()[0];
                }
                else if (self.Father != null && !self.Father.IsDead)
                {
                    beneficiary = self.Father;
                }
                else if(self.Mother != null && !self.Mother.IsDead)
                {
                    beneficiary = self.Mother;
                }

                // With no living close relative, only a notice is shown and the stored testament
                // stays unchanged.
                if (beneficiary == null)
                {
                    DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Notice)
                        .SetTitle("[TestamentPanel.Decide]".GS()) //决定
                        .AddText("[TestamentPanel.FindNone]".GS()) //无法找到任何近亲
                        .AddOption(Constant.LocStr.IKnow) //我知道了
                        .Show(EnumDialogPriorityType.Mid);

                    return;
                }
            }

            // Receives whether the pick was automatic, together with the chosen player's ID.
            Life.ChangeTestamentPlayer(Life.CurrentLife, autoChoosePossibleBeneficiary,
                beneficiary == null ? 0 : beneficiary.ID);

            // Called after ChangeTestamentPlayer, so ApplyRule reads whatever rule state that call
            // stored in Life.CurrentLife.
            ApplyRule(beneficiary);//使用新规则

            // Automatic picks are recorded with the relative's appellation as the found heir,
            // while manual picks use the chose-testament text.
            if (autoChoosePossibleBeneficiary)
            {
                if (beneficiary == null)
                {
                    NobenefitPlayer();//切换为未指定受益人
                    Life.CurrentLife.HistoryRecordAdd(string.Format("[TestamentPanel.FindNoneDes]".GS()), EnumDecsribeStyle.Normal);//系统没有找到可以继承遗产的近亲。
                }
                else
                {
                    Life.CurrentLife.HistoryRecordAdd(string.Format("[TestamentPanel.FindMember]".GS(), beneficiary.GetAppellationName()),//系统已将{0}指定为继承遗产的近亲
                        EnumDecsribeStyle.Normal);
                }
            }
            else
            {
                Life.CurrentLife.HistoryRecordAdd(string.Format("[Property.ChoseTestament]".GS(), beneficiary.GetAppellationName()),//决定将遗产全权转交{0}
                    EnumDecsribeStyle.Normal);
            }

            // The button label follows the ID now stored: Decide for 0, Modify otherwise.
            if (Life.CurrentLife.TestamentID == 0)
            {
                m_TestamentLabelTextMeshProUGUI.text = "[TestamentPanel.Decide]".GS();//决定
            }
            else
            {
                m_TestamentLabelTextMeshProUGUI.text = "[TestamentPanel.Modify]".GS();//修改
            }
        }
    }
}
