/*
 * Displays the current job's comprehension value and bar, time in the job, salary, and two
 * red-point badges, and wires the honor and company-benefit buttons. The parent panel supplies
 * CurrentJobData, so BindParent must run before RefreshInfo or any button click. OnOpen refreshes
 * the benefit badge and subscribes to a UI message plus three life events. The event names are
 * built from the player's ID and the career ID held at that moment. Their handlers re-run the same
 * private refresh methods that RefreshInfo calls.
 */
namespace HotFixUIForm.ProfessionHidenPanelNS
{
    using System;
    using System.Collections.Generic;
    using SecondLife.API;
    using SecondLife.Data;
    using SecondLife.Definition.ConstantVariable;
    using SecondLife.Game.LifeAudio;
    using SecondLife.Game.LifeCareer;
    using SecondLife.Game.LifeDatabase;
    using SecondLife.Game.LifeDialog;
    using SecondLife.Helper;
    using SecondLife.UI;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Wingjoy.Framework.Runtime;
    using Wingjoy.Framework.Runtime.HotFix;
    using Wingjoy.Framework.Runtime.HotFix.UI;

    public class InfoUIGroup : UIGroupBase
    {
        [SerializeField]
        private ProfessionHidenPanel m_Parent;
        [SerializeField]
        private Button m_PhoneIconButton;
        [SerializeField]
        private Image m_HonorRedPointImage;
        [SerializeField]
        private TextMeshProUGUI m_ComprehensionLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_WorkAgeLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_SalaryTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_ComprehensionFillRectTransform;
        [SerializeField]
        private Button m_CompanyBenefitButton;
        [SerializeField]
        private Image m_BenefitRedPointImage;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            this.BindBtns();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            this.RefreshBenefitRedPoint();
            this.RegistryUIMsg();
        }

        public void RefreshInfo()
        {
            // The comprehension value comes from the player for the parent's current career. Each
            // of the other three calls reads its own data source.
            this.ChangeComprehension(LifePlayer.SelfPlayer.GetComprehensionValue(this.m_Parent.CurrentJobData.CareerId));
            this.RefreshCurJobTime();
            this.RefreshCurJobSalary();
            this.RefreshBenefitRedPoint();
        }

        private void RefreshBenefitRedPoint()
        {
            // The badge stays visible until the "UseCompanyBenefits" behavior has been triggered.
            this.m_BenefitRedPointImage.gameObject.SetActive(!Life.CurrentLife.IsBehaviorTriggered("UseCompanyBenefits"));
        }

        public void ShowHonorRedPoint(bool show)
        {
            this.m_HonorRedPointImage.gameObject.SetActive(show);
        }

        private void ChangeComprehension(int showValue)
        {
            // The displayed number is capped at the job's Comprehension limit. For example, a
            // value of 120 with a limit of 100 shows 100.
            Job job = LifePlayer.SelfPlayer.CareerPathData.GetJob();
            if(showValue > job.Comprehension)
                showValue = job.Comprehension;

            this.m_ComprehensionLabelTextMeshProUGUI.text = $"{CoreMain.Loc.GS("[ProfessionHidenPanel.Perception]")}{showValue}";
            // The bar width comes from the career data's own percent, not from showValue. A
            // percent of 0.5 gives a 295 by 29 fill, so the bar can differ from the capped label.
            float percent = (float) LifePlayer.SelfPlayer.CareerPathData.GetCurComprehensionPercent();
            this.m_ComprehensionFillRectTransform.sizeDelta = new Vector2(590 * percent, 29);
        }

        private void RefreshCurJobTime()
        {
            this.m_WorkAgeLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionHidenPanel.JobTime]"),
                LifePlayer.SelfPlayer.CareerPathData.CurrentJobWorkTime());
        }

        private void RefreshCurJobSalary()
        {
            this.m_SalaryTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[JobSalaryFormat]"),
                this.m_Parent.CurrentJobData.Salary.MoneyFormat());
        }

        private void RegistryUIMsg()
        {
            // Hides the benefit badge directly without checking the behavior flag; the next
            // RefreshBenefitRedPoint call re-evaluates it.
            this.RegisterUIMessageReceiver(Constant.UIMsg.HideCompanyRedPoint, data =>
            {
                this.m_BenefitRedPointImage.gameObject.SetActive(false);
            });
            // Each event name combines the player ID and the career ID of the job current at
            // subscription time. Events for any other career are not received by this group.
            CustomHelper.LifeEventDispatcherRegiter(
                string.Format(
                    Constant.UIMsg.RefreshComprehensionFormat, LifePlayer.SelfPlayer.ID,
                    LifePlayer.SelfPlayer.CareerPathData.CurrentJobData.CareerId), this.OnRefreshComprehension,
                false);
            CustomHelper.LifeEventDispatcherRegiter(
                string.Format(
                    Constant.UIMsg.RefreshCurJobTimeFormat, LifePlayer.SelfPlayer.ID,
                    LifePlayer.SelfPlayer.CareerPathData.CurrentJobData.CareerId), this.OnRefreshCurJobTime, false);
            CustomHelper.LifeEventDispatcherRegiter(
                string.Format(
                    Constant.UIMsg.RefreshCurJobSalaryFormat, LifePlayer.SelfPlayer.ID,
                    LifePlayer.SelfPlayer.CareerPathData.CurrentJobData.CareerId), this.OnRefreshCurJobSalary, false);
        }

        private void BindBtns()
        {
            this.m_PhoneIconButton.onClick.RemoveAllListeners();
            this.m_PhoneIconButton.AddListenerWithAudio(() =>
            {
                // When there is at least one reward this year, the honor badge is cleared and the
                // honor panel opens over this one with the list. Otherwise only an informational
                // dialog is shown.
                List<LifeReward> rewards = LifePlayer.SelfPlayer.GetCareerRewardsThisYear();
                if(rewards.Count > 0)
                {
                    this.ShowHonorRedPoint(false);
                    CoreHotFix.UI.Open<ShowHonorPanel>(OpenMode.Cover, rewards, null);
                }
                else
                {
                    DialogFactory.Dialog(EnumDialogType.ConfirmDialog, EnumDialogStyle.Normal,
                            EnumActivitiesType.DialogAction, EnumAnimType.Right, 0, null)
                        .SetTitle(CoreMain.Loc.GS("[Constant.LocStr.HornorThisYear]"))
                        .AddText(CoreMain.Loc.GS("[StudyCareerPanelLogic.noHornorThisYear]")).Show(EnumDialogPriorityType.Middle
                            , sfxAudio: EnumSfxAudio.Choose);
                }
            });
            this.m_CompanyBenefitButton.onClick.RemoveAllListeners();
            this.m_CompanyBenefitButton.AddListenerWithAudio(() =>
            {
                // Opens the parent's benefits window only when DatabaseSet.CheckIsProHiden accepts
                // the current career ID; otherwise the click does nothing.
                if(DatabaseSet.CheckIsProHiden(this.m_Parent.CurrentJobData.CareerId))
                    this.m_Parent.OpenBenefitsWindow();
            });
        }

        private void OnRefreshComprehension(object sender, EventArgs e)
        {
            // The sender must carry a boxed int comprehension value. Any other type makes this
            // unboxing cast throw InvalidCastException.
            this.ChangeComprehension((int) sender);
        }

        private void OnRefreshCurJobTime(object sender, EventArgs e)
        {
            this.RefreshCurJobTime();
        }

        private void OnRefreshCurJobSalary(object sender, EventArgs e)
        {
            this.RefreshCurJobSalary();
        }

        /// <summary>
        /// Paths are looked up relative to this group's Transform and must match the hierarchy
        /// spelling exactly, including "PropertyRooot". A missing path leads to a null from Find
        /// and an exception from GetComponent.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            this.m_PhoneIconButton = this.Transform.Find("PropertyRooot/Honor/PhoneIcon").GetComponent<Button>();
            this.m_HonorRedPointImage = this.Transform.Find("PropertyRooot/Honor/HonorRedPoint").GetComponent<Image>();
            this.m_ComprehensionLabelTextMeshProUGUI = this.Transform.Find("PropertyRooot/ComprehensionLabel")
                .GetComponent<TextMeshProUGUI>();
            this.m_WorkAgeLabelTextMeshProUGUI = this.Transform.Find("PropertyRooot/WorkAgeLabel")
                .GetComponent<TextMeshProUGUI>();
            this.m_SalaryTextMeshProUGUI = this.Transform.Find("PropertyRooot/Salary").GetComponent<TextMeshProUGUI>();
            this.m_ComprehensionFillRectTransform = this.Transform
                .Find("PropertyRooot/FillBg/ComprehensionFill").GetComponent<RectTransform>();
            this.m_CompanyBenefitButton = this.Transform.Find("CompanyBenefit").GetComponent<Button>();
            this.m_BenefitRedPointImage = this.Transform.Find("CompanyBenefit/BenefitRedPoint").GetComponent<Image>();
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

        /// <summary>
        /// Provides CurrentJobData to the refresh methods and the benefits window to the benefit
        /// button. It must be set before either is used.
        /// </summary>
        public virtual void BindParent(ProfessionHidenPanel parent)
        {
            this.m_Parent = parent;
        }
    }
}
