/*
 * Shows the self player's current job summary: a this-year honors button with a red-point marker,
 * comprehension as text plus a fill bar, and the salary. Honors are fetched from
 * LifePlayer.SelfPlayer each time they are needed. On open they set the red point. On click they
 * decide between opening ShowHonorPanel with the list and showing a no-honor dialog. RefreshInfo
 * redraws comprehension and salary for the current job and hides the red point.
 */
namespace HotFixUIForm.ProfessionPanelNS
{
    using Cysharp.Threading.Tasks;
    using CatLib;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using SecondLife.Data;
    using SecondLife.UI;
    using SecondLife.Definition.ConstantVariable;
    using SecondLife.Game.LifeAudio;
    using SecondLife.Game.LifeCareer;
    using SecondLife.Game.LifeDialog;
    using SecondLife.Game.LifeEvent;
    using SecondLife.Helper;
    using Wingjoy.Framework.Runtime;
    using Wingjoy.Framework.Runtime.HotFix;
    using Wingjoy.Framework.Runtime.HotFix.UI;
    
    public partial class InfoUIGroup : UIGroupBase
    {
        [SerializeField] private ProfessionPanel m_Parent;
        
        [SerializeField] private TextMeshProUGUI m_HonorThisYearLabelTextMeshProUGUI;

        [SerializeField] private Button m_PhoneIconButton;

        [SerializeField] private Image m_RedPointImage;

        [SerializeField] private TextMeshProUGUI m_PropertyDescTextMeshProUGUI;

        [SerializeField] private TextMeshProUGUI m_SalaryTextMeshProUGUI;

        [SerializeField] private Image m_PerceptionImage;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Label text is set once at init from a constant, not re-read on open.
            m_HonorThisYearLabelTextMeshProUGUI.text = Constant.LocStr.HornorThisYear;
            m_PhoneIconButton.onClick.RemoveAllListeners();
            m_PhoneIconButton.AddListenerWithAudio(() =>
            {
                // Fetched at click time, so the list passed to ShowHonorPanel as userData reflects
                // honors at that moment; opening it also hides the red point.
                List<LifeReward> honors = LifePlayer.SelfPlayer.GetCareerRewardsThisYear();
                if (honors.Count > 0)
                {
                    ShowHonorRedPoint(false);
                    CoreHotFix.UI.Open<ShowHonorPanel>(OpenMode.Cover, honors);
                }
                else
                {
                    DialogFactory
                        .Dialog()
                        .SetTitle(CoreMain.Loc.GS("[Constant.LocStr.HornorThisYear]"))
                        .AddText(CoreMain.Loc.GS("[StudyCareerPanelLogic.noHornorThisYear]"))
                        .Show(EnumDialogPriorityType.Immediately, null, EnumSfxAudio.Notice);
                }
            });
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            List<LifeReward> honors = LifePlayer.SelfPlayer.GetCareerRewardsThisYear();
            // The red point is shown only when GetCareerRewardsThisYear returns more than one
            // entry: two honors show it, one does not.
            ShowHonorRedPoint(honors.Count > 1);
        }

        public void ShowHonorRedPoint(bool show)
        {
            m_RedPointImage.gameObject.SetActive(show);
        }

        public void RefreshInfo()
        {
            m_RedPointImage.gameObject.SetActive(false);
            // Comprehension is read for the current job's CareerId and then capped in
            // ChangeComprehension.
            ChangeComprehension(LifePlayer.SelfPlayer.GetComprehensionValue(LifePlayer.SelfPlayer.CareerPathData.CurrentJobData.CareerId));
            m_SalaryTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[JobSalaryFormat]"), CustomHelper.MoneyFormat(LifePlayer.SelfPlayer.CareerPathData.CurrentJobData.Salary));
        }
        
        /// <summary>
        /// Caps the shown value at the job's Comprehension: a value of 120 against a cap of 100
        /// prints 100.
        /// </summary>
        private void ChangeComprehension(int showValue)
        {
            Job job = LifePlayer.SelfPlayer.CareerPathData.GetJob();
            if (showValue > job.Comprehension)
            {
                showValue = job.Comprehension;
            }

            m_PropertyDescTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionHidenPanel.PerceptionAndYears]"), showValue, LifePlayer.SelfPlayer.CareerPathData.CurrentJobWorkTime());
            LifePlayer.SelfPlayer.CareerPathData.GetCurComprehensionPercent();
            // Bar width is GetCurComprehensionPercent times 850 at a fixed height of 29,
            // independent of the capped showValue; a percent of 0.5 gives a width of 425.
            m_PerceptionImage.GetComponent<RectTransform>().sizeDelta = new Vector2((float)LifePlayer.SelfPlayer.CareerPathData.GetCurComprehensionPercent() * 850, 29);
        }
    }
}
