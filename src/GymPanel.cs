/*
 * Builds the gym screen for the current life: a title, then either a closed notice or a
 * membership-card button plus one button per ordinary and special project, each with a price or
 * free label. InstallField finds child views by path and creates the two sub-groups, and the
 * form's lifecycle overrides forward init, update, open and dispose calls to them. OnInit loads
 * the prefabs, atlases and gym database that LoadGym needs, so it must have run before OnOpen
 * rebuilds the list and fades the panel in. Two dictionaries remember each price label with its
 * price, so card changes can rewrite the labels without rebuilding the buttons.
 */
namespace HotFixUIForm
{
    using CatLib;
    using Cysharp.Threading.Tasks;
    using SecondLife.API;
    using static SecondLife.Data.Life;
    using SecondLife.Definition.ConstantVariable;
    using SecondLife.Game.LifeAudio;
    using SecondLife.Game.LifeDatabase;
    using SecondLife.Game.LifeDialog;
    using SecondLife.Game.LifeGym;
    using SecondLife.Helper;
    using SecondLife.UI;
    using System;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Wingjoy.Framework.Runtime;
    using Wingjoy.Framework.Runtime.HotFix;
    using Wingjoy.Framework.Runtime.HotFix.UI;
    using Wingjoy.Framework.Runtime.UI;

    [UIPrefabName(Name = "GymPanel")]
    public class GymPanel : UIFormBase
    {
        /// <summary>
        /// Maps each ordinary-project price label to that project's price. GenerateProjectBtn fills
        /// it, LoadGym clears it, and ChangeMoneyLabelState walks it to switch between price text
        /// and free text.
        /// </summary>
        private Dictionary<TextMeshProUGUI, long> ordinaryMoneyLabels = new Dictionary<TextMeshProUGUI, long>();
        /// <summary>
        /// Same as the ordinary map but for special projects. It is rewritten after a special
        /// project is done and when the card info changes.
        /// </summary>
        private Dictionary<TextMeshProUGUI, long> specialMoneyLabels = new Dictionary<TextMeshProUGUI, long>();
        
        [SerializeField]
        private GymPanelNS.ChooseMembershipCardUIGroup m_ChooseMembershipCardUIGroup;
        
        [SerializeField]
        private GymPanelNS.ConfirmCardInfoUIGroup m_ConfirmCardInfoUIGroup;
        
        [SerializeField]
        private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        
        [SerializeField]
        private ScrollRect m_ScrollScrollRect;
        
        [SerializeField]
        private Image m_ExperienceCardRootImage;
        
        [SerializeField]
        private TextMeshProUGUI m_ExperienceCardNumTextMeshProUGUI;
        
        [SerializeField]
        private RectTransform m_ClosedRectTransform;
        
        [SerializeField]
        private Button m_ReturnButton;
        
        private UnityEngine.U2D.SpriteAtlas iconAtlas;

        private GameObject generalGymButton;

        private GameObject gymProjectItem;

        private UnityEngine.U2D.SpriteAtlas generalAtlas;

        private GymDataBase gymDataBase;

        public override void InstallField()
        {
            base.InstallField();
            // Each sub-group is bound to a named child of the form and given this panel as parent.
            // Unity's Transform.Find returns null for a missing path, so renaming
            // "ChooseMembershipCard" or "ConfirmCardInfo" in the prefab makes the .gameObject
            // access throw here.
            this.m_ChooseMembershipCardUIGroup = new GymPanelNS.ChooseMembershipCardUIGroup();
            this.m_ChooseMembershipCardUIGroup.BindGameObject(this.Transform.Find("ChooseMembershipCard").gameObject);
            this.m_ChooseMembershipCardUIGroup.BindParent(this);
            this.m_ConfirmCardInfoUIGroup = new GymPanelNS.ConfirmCardInfoUIGroup();
            this.m_ConfirmCardInfoUIGroup.BindGameObject(this.Transform.Find("ConfirmCardInfo").gameObject);
            this.m_ConfirmCardInfoUIGroup.BindParent(this);
            // All paths are relative to the form root and must match the prefab hierarchy exactly.
            this.m_TitleLabelTextMeshProUGUI = this.Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            this.m_ScrollScrollRect = this.Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            this.m_ExperienceCardRootImage = this.Transform.Find("Root/Scroll/ExperienceCardRoot").GetComponent<Image>();
            this.m_ExperienceCardNumTextMeshProUGUI = this.Transform.Find("Root/Scroll/ExperienceCardRoot/ExperienceCardNum").GetComponent<TextMeshProUGUI>();
            this.m_ClosedRectTransform = this.Transform.Find("Root/Scroll/Viewport/Closed").GetComponent<RectTransform>();
            this.m_ReturnButton = this.Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// This override and the three that follow call the base first, then the choose-card group,
        /// then the confirm-card group.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            this.m_ChooseMembershipCardUIGroup.OnInit(userData);
            this.m_ConfirmCardInfoUIGroup.OnInit(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            this.m_ChooseMembershipCardUIGroup.OnUpdate();
            this.m_ConfirmCardInfoUIGroup.OnUpdate();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            this.m_ChooseMembershipCardUIGroup.OnFormOpen(userData);
            this.m_ConfirmCardInfoUIGroup.OnFormOpen(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            this.m_ChooseMembershipCardUIGroup.Release();
            this.m_ConfirmCardInfoUIGroup.Release();
        }

        /// <summary>
        /// Used as the title of the "already done" dialogs that the project buttons show.
        /// </summary>
        private string PanelDialogTitle => Constant.LocStr.Gym;

        /// <summary>
        /// 我的会员卡信息
        /// </summary>
        public GymMembersipInfo MyMembersipInfo => CurrentLife.GymCard;

        #region UIForm生命周期

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // These names must match database entries. The assets are fetched once here and reused
            // on every LoadGym.
            generalGymButton = DatabaseSet.GetAsset<GameObject>("GeneralGymButton");
            gymProjectItem = DatabaseSet.GetAsset<GameObject>("GymProjectItem");
            generalAtlas = DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("GeneralAtlas");
            iconAtlas = DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("IconAtlas");
            gymDataBase = DatabaseSet.GetDatabase<GymDataBase>();

            // Hooks the experience-count change event to RefreshLeftExperienceNum, which updates
            // only the counter and not the price labels.
            RegistryUIMsg();
            // Clearing the listeners first keeps a repeated OnInit from stacking several close
            // handlers on the return button.
            m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () =>
            {
                CoreHotFix.UI.Close(this);
            }, GameObject);
        }

        /// <summary>
        /// LoadGym runs synchronously before the fade, so the list is complete when it becomes
        /// visible. Activity events are handled only after the fade finishes. Being async void, a
        /// failure in either await cannot be caught by the caller.
        /// </summary>
        public async override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            LoadGym();
            await UIAnim.ShowFade(GameObject);
            await App.Make<UIActivityEventHelper>().HandleActivityEvents(EnumActivitiesType.Phy);
        }
        #endregion

        /// <summary>
        /// 加载健身房界面
        /// </summary>
        private void LoadGym()
        {
            // Children and both label maps are cleared together. Without this, the maps would keep
            // labels from destroyed buttons and rewrite them later.
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);
            ordinaryMoneyLabels.Clear();
            specialMoneyLabels.Clear();
            //标题
            m_TitleLabelTextMeshProUGUI.text = CurrentLife.GymName;
            /*********************************************是否关闭*********************************************/
            bool isClosed = CurrentLife.ClosedGym.ContainsKey(CurrentLife.GymName);
            //是关闭的话，就显示闭馆Text
            m_ClosedRectTransform.gameObject.SetActive(isClosed);
            //不是关闭的情况下
            m_ExperienceCardRootImage.gameObject.SetActive(isClosed == false);
            // A gym listed in ClosedGym shows only the closed notice, with no buttons. When the
            // gym is open, RefreshLeftExperienceNum can hide the experience root again when there
            // is no card or the card is lifetime.
            if (isClosed == false)
            {
                /*********************************************健身房体验卡使用情况*********************************************/
                RefreshLeftExperienceNum();
                /*********************************************购买会员按钮*********************************************/
                var membershipCardBtn = GameObject.Instantiate(generalGymButton, m_ScrollScrollRect.content).GetComponent<Button>();
                // The membership button reuses the generic gym button prefab. Its icon comes from
                // the icon atlas and its label is localized.
                membershipCardBtn.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Gym_MembershipCard");
                membershipCardBtn.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = CoreMain.Loc.GS("[Gym.MembershipCard]");
                membershipCardBtn.onClick.RemoveAllListeners();
                // OnMembershipBtnClick decides whether the click leads to buying a card or to
                // confirming the existing one.
                CustomHelper.AddListenerWithAudio(membershipCardBtn, OnMembershipBtnClick);
                /*********************************************加载普通项目*********************************************/
                foreach (GymOrdinaryProject ordinaryProject in CurrentLife.OrdinaryProjects)
                {
                    // The static type of the loop variable selects the ordinary overload of
                    // GenerateProjectBtn. The special loop below selects the special overload.
                    GenerateProjectBtn(ordinaryProject);
                }
                /*********************************************加载特殊项目*********************************************/
                foreach (GymSpecialProject specialProject in CurrentLife.SpecialProjects)
                {
                    GenerateProjectBtn(specialProject);
                }
            }
        }

        #region 运动项目按钮

        /// <summary>
        /// 生成普通项目按钮
        /// </summary>
        /// <param name="ordinaryProject"></param>
        private void GenerateProjectBtn(GymOrdinaryProject ordinaryProject)
        {
            //生成通用的gym按钮
            Button projectBtn = GameObject.Instantiate(gymProjectItem, m_ScrollScrollRect.content).GetComponent<Button>();
            // Only the background sprite and the database lookup differ between the ordinary and
            // special versions of this method.
            projectBtn.GetComponent<Image>().sprite = iconAtlas.GetSprite("GymOrdinaryProjectBg");
            TextMeshProUGUI titleLabel = projectBtn.transform.Find("Label").GetComponent<TextMeshProUGUI>();
            titleLabel.text = ordinaryProject.Name;
            Image icon = projectBtn.transform.Find("Icon").GetComponent<Image>();
            // The icon is looked up by project name. The same sprite is later passed to
            // DoOrdinaryProjects when the button is clicked.
            var sprite = gymDataBase.GetGymOProjectDataByName(ordinaryProject.Name).Icon;
            // The sprite loads without being awaited, so the button appears at once and its
            // 100×100 icon fills in later.
            CustomHelper.LoadSprite(sprite, icon, new Vector2(100, 100)).Forget();
            TextMeshProUGUI moneyLabel = projectBtn.transform.Find("Money").GetComponent<TextMeshProUGUI>();
            // Each label is a fresh instance, so Add never meets a duplicate key.
            ordinaryMoneyLabels.Add(moneyLabel, ordinaryProject.Price);
            bool isMember = MyMembersipInfo != null;
            // Ordinary projects are free for any card holder, whatever the card type or remaining
            // experience uses. For example, an experience card with 0 uses left still shows "free"
            // here.
            moneyLabel.text = isMember ? CoreMain.Loc.GS("[ExhibitionCenter.Free]") : string.Format(CoreMain.Loc.GS("[SelectPaywayUIGroupLogic.feeFormat]"), CustomHelper.MoneyFormat(ordinaryProject.Price));
            projectBtn.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(projectBtn, () =>
            {
                // Only one ordinary project is allowed per year. Once the behavior is triggered,
                // the click only shows an OK dialog with the fail sound and returns.
                if (CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.DoGymOrdinaryProject))
                {
                    DialogFactory.Dialog(EnumDialogType.Text, EnumDialogStyle.OK, EnumActivitiesType.Phy).SetTitle(PanelDialogTitle).AddText(CoreMain.Loc.GS("[Gym.HadDoneOrdinaryProject]")).
                        Show(EnumDialogPriorityType.Least, sfxAudio: EnumSfxAudio.SdFailHint);
                    return;
                }
                // Unlike the special handler, this handler does not rewrite any price labels after
                // the project.
                CurrentLife.DoOrdinaryProjects(ordinaryProject, sprite);
            });
        }

        /// <summary>
        /// 生成特殊项目按钮
        /// </summary>
        /// <param name="specialProject"></param>
        private void GenerateProjectBtn(GymSpecialProject specialProject)
        {
            //生成通用的gym按钮
            Button projectBtn = GameObject.Instantiate(gymProjectItem, m_ScrollScrollRect.content).GetComponent<Button>();
            projectBtn.GetComponent<Image>().sprite = iconAtlas.GetSprite("GymSpecialProjectBg");
            TextMeshProUGUI titleLabel = projectBtn.transform.Find("Label").GetComponent<TextMeshProUGUI>();
            titleLabel.text = specialProject.Name;
            Image icon = projectBtn.transform.Find("Icon").GetComponent<Image>();
            var sprite = gymDataBase.GetGymSProjectDataByName(specialProject.Name).Icon;
            CustomHelper.LoadSprite(sprite, icon, new Vector2(100, 100)).Forget();
            TextMeshProUGUI moneyLabel = projectBtn.transform.Find("Money").GetComponent<TextMeshProUGUI>();
            specialMoneyLabels.Add(moneyLabel, specialProject.Price);
            // A special project is free only with a lifetime card, or with any other card that has
            // experience uses left. For example, 2 of 3 uses left shows free, while 0 left shows
            // the formatted price.
            bool isFree = MyMembersipInfo != null && (MyMembersipInfo.MembershipCardType == EnumGymMembershipCard.Lifetime ||
                                                      CurrentLife.GymCard.LeftExperienceCardNum != 0);
            moneyLabel.text = isFree == false ? string.Format(CoreMain.Loc.GS("[SelectPaywayUIGroupLogic.feeFormat]"), CustomHelper.MoneyFormat(specialProject.Price)) : CoreMain.Loc.GS("[ExhibitionCenter.Free]");
            projectBtn.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(projectBtn, () =>
            {
                if (CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.DoGymSpecialProject))
                {
                    DialogFactory.Dialog(EnumDialogType.Text, EnumDialogStyle.OK, EnumActivitiesType.Phy).SetTitle(PanelDialogTitle).AddText(CoreMain.Loc.GS("[Gym.HadDoneSpecialProject]")).
                        Show(EnumDialogPriorityType.Least, sfxAudio: EnumSfxAudio.SdFailHint);
                    return;
                }
                CurrentLife.DoSpecialProjects(specialProject, sprite);
                // The free state of every special label is recomputed after DoSpecialProjects, so
                // any change it made to the remaining count shows up. With a non-lifetime card at
                // 0 remaining, all special labels switch back to the price.
                ChangeMoneyLabelState(specialMoneyLabels, MyMembersipInfo != null && (MyMembersipInfo.MembershipCardType == EnumGymMembershipCard.Lifetime || CurrentLife.GymCard.LeftExperienceCardNum > 0));
            });
        }

        #endregion

        #region 可响应的ui事件

        private void RegistryUIMsg()
        {
            CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.GymLeftExperienceNumChange, (sender, args) =>
            {
                RefreshLeftExperienceNum();
            });
        }

        /// <summary>
        /// 刷新剩余的会员体验卡次数
        /// </summary>
        private void RefreshLeftExperienceNum()
        {
            // The counter appears only for a non-lifetime card and reads remaining/total, for
            // example "2/5". It is hidden when there is no card or the card is lifetime.
            bool isExperience = MyMembersipInfo != null && (MyMembersipInfo.MembershipCardType != EnumGymMembershipCard.Lifetime);
            m_ExperienceCardRootImage.gameObject.SetActive(isExperience);
            if (isExperience)
            {
                m_ExperienceCardNumTextMeshProUGUI.text = $"{MyMembersipInfo.LeftExperienceCardNum}/{MyMembersipInfo.ExperienceCardNum}";
            }
        }

        /// <summary>
        /// Public entry point for card changes. It refreshes the counter, passes true for every
        /// ordinary label without checking the card, and applies the lifetime-or-remaining rule to
        /// the special labels.
        /// </summary>
        public void OnMyMembersipInfoChanged()
        {
            Debug.Log("我的会员信息改变了");
            RefreshLeftExperienceNum();
            ChangeMoneyLabelState(ordinaryMoneyLabels, true);
            ChangeMoneyLabelState(specialMoneyLabels, MyMembersipInfo != null && (MyMembersipInfo.MembershipCardType == EnumGymMembershipCard.Lifetime ||
    CurrentLife.GymCard.LeftExperienceCardNum > 0));
        }

        /// <summary>
        /// Each label is rebuilt from the price stored with it, so prices never have to be looked
        /// up again. An empty map leaves everything unchanged.
        /// </summary>
        private void ChangeMoneyLabelState(Dictionary<TextMeshProUGUI, long> moneyInfo, bool isFree)
        {
            foreach (var info in moneyInfo)
            {
                info.Key.text = isFree ? CoreMain.Loc.GS("[ExhibitionCenter.Free]") : string.Format(CoreMain.Loc.GS("[SelectPaywayUIGroupLogic.feeFormat]"), CustomHelper.MoneyFormat(info.Value));
            }
        }
        #endregion

        /// <summary>
        /// 会员卡按钮点击事件
        /// </summary>
        private void OnMembershipBtnClick()
        {
            // With no card the player is sent to choose one. With a card, the confirm window for
            // the current card opens instead.
            if (MyMembersipInfo == null)
            {
                m_ChooseMembershipCardUIGroup.Open();
            }
            else
            {
                OpenConfirmCardWindow();
            }
        }

        public void OpenConfirmCardWindow()
        {
            m_ConfirmCardInfoUIGroup.Open();
        }

        private void ReduceExperienceNum()
        {
            // Requires an existing card. The special labels switch to prices only on the step
            // where the count reaches exactly 0.
            MyMembersipInfo.LeftExperienceCardNum -= 1;
            //我的体验卡剩余次数为0，项目按钮变为付费的
            if (MyMembersipInfo.LeftExperienceCardNum == 0)
            {
                ChangeMoneyLabelState(specialMoneyLabels, false);
            }
        }

        #region gym按钮点击事件
        /// <summary>
        /// 背包按钮点击
        /// </summary>
        private void OnBackPackClick()
        {
            Debug.Log("背包按钮点击");
        }

        /// <summary>
        /// 账单按钮点击
        /// </summary>
        private void OnBillClick()
        {

        }

        /// <summary>
        /// 任务按钮点击
        /// </summary>
        private void OnTaskClick()
        {
            Debug.Log("任务按钮点击");
        }

        /// <summary>
        /// 设置按钮点击
        /// </summary>
        private void OnSettingClick()
        {
            Debug.Log("设置按钮点击");
        }
        #endregion
    }
}
