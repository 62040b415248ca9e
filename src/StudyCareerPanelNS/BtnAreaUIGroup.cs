/*
 * Runs the study panel's button row: class activity, this year's honors and quitting school, each
 * bound with an audio listener in OnInit. The activity button checks two behavior flags for this
 * year. Depending on them it opens the parent's activity window, offers an ad option to take part
 * again, or reports that the activity was already done. The honor button opens ShowHonorPanel with
 * this year's rewards, or shows a dialog when there are none. The quit button only shows a dialog
 * that depends on the grade. The parent panel, set through BindParent, supplies both activity
 * windows, and ShowRedPoint toggles the honor marker.
 */
using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using TMPro;
namespace HotFixUIForm.StudyCareerPanelNS
{
    public class BtnAreaUIGroup : UIGroupBase {
        
        
        [SerializeField]
        private StudyCareerPanel m_Parent;
        [SerializeField]
        private UnityEngine.UI.Button m_ClassActivityButton;
        [SerializeField]
        public TMPro.TextMeshProUGUI m_ClassActivityLabelTextMeshProUGUI;
        [SerializeField]
        private UnityEngine.UI.Button m_HonorThisyearButton;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_HonorThisyearLabelTextMeshProUGUI;
        /// <summary>
        /// Its visibility is changed only through ShowRedPoint, which the honor button calls with
        /// false before opening the honor panel.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Image m_honorRedPointImage;
        [SerializeField]
        private UnityEngine.UI.Button m_QuitSchoolButton;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_QuitSchoolLabelTextMeshProUGUI;

        /// <summary>
        /// Paths are relative to this group's transform; a missing node makes Find return null and
        /// the chained call throw.
        /// </summary>
        public override void InstallField() {
            base.InstallField();
            this.m_ClassActivityButton = this.Transform.Find("ClassActivity").transform.GetComponent<UnityEngine.UI.Button>();
            this.m_ClassActivityLabelTextMeshProUGUI = this.Transform.Find("ClassActivity/ClassActivityLabel").transform.GetComponent<TMPro.TextMeshProUGUI>();
            this.m_HonorThisyearButton = this.Transform.Find("HonorThisyear").transform.GetComponent<UnityEngine.UI.Button>();
            this.m_HonorThisyearLabelTextMeshProUGUI = this.Transform.Find("HonorThisyear/HonorThisyearLabel").transform.GetComponent<TMPro.TextMeshProUGUI>();
            this.m_honorRedPointImage = this.Transform.Find("HonorThisyear/honorRedPoint").transform.GetComponent<UnityEngine.UI.Image>();
            this.m_QuitSchoolButton = this.Transform.Find("QuitSchool").transform.GetComponent<UnityEngine.UI.Button>();
            this.m_QuitSchoolLabelTextMeshProUGUI = this.Transform.Find("QuitSchool/QuitSchoolLabel").transform.GetComponent<TMPro.TextMeshProUGUI>();
        }

        public override void InitSubUIGroup(object userData) {
            base.InitSubUIGroup(userData);
        }

        public override void UpdateSubUIGroup() {
            base.UpdateSubUIGroup();
        }
        
        public override void OpenSubUIGroup(object userData) {
            base.OpenSubUIGroup(userData);
        }
        
        public override void DisposeSubUIGroup() {
            base.DisposeSubUIGroup();
        }

        /// <summary>
        /// Stores the panel whose OpenClassActivityWindow and OpenUniversityActivityWindow the
        /// activity button calls; it must be set before that button is clicked.
        /// </summary>
        public virtual void BindParent(StudyCareerPanel parent)
        {
            m_Parent = parent;
        }
        
        #region Methods

        /// <summary>
        /// The labels are set once here and are not refreshed on open. RemoveAllListeners before
        /// each AddListenerWithAudio keeps a repeated init from stacking handlers.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_ClassActivityLabelTextMeshProUGUI.text = Constant.LocStr.ClassActivity;
            m_HonorThisyearLabelTextMeshProUGUI.text = Constant.LocStr.HornorThisYear;
            m_ClassActivityButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_ClassActivityButton, OnActivityBtnClick);
            m_HonorThisyearButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_HonorThisyearButton, OnHonorBtnClick);
            m_QuitSchoolButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_QuitSchoolButton, OnQuitBtnClick);
        }
        
        /// <summary>
        /// 班级活动按钮点击
        /// </summary>
        private void OnActivityBtnClick()
        {
            // The class texts are the defaults, and a school history of more than three entries
            // swaps in the second pair. For example, a count of 5 uses the second pair and a count
            // of 3 keeps the defaults.
            string desc = CoreMain.Loc.GS("[BtnAreaUIGroupLogic.hadClassActivityThisYear]");
            string confirmText = "要再次参与班级活动吗？";
            if (LifePlayer.SelfPlayer.SchoolHistory.Count > 3)
            {
                desc = "今年已经参加过大学活动了！";
                confirmText = "要再次参与大学活动吗？";
            }

            // Two flags decide the flow. Without InvokeClassActivity a window opens. With it but
            // without AdInvokeClassActivity, an ad option to go again is offered. With both, only
            // the already-done dialog is shown.
            if (Life.CurrentLife.IsBehaviorTriggered("InvokeClassActivity"))
            {
                if (!Life.CurrentLife.IsBehaviorTriggered("AdInvokeClassActivity"))
                    DialogFactory.Dialog(EnumDialogType.Event)
                        .SetTitle(Constant.LocStr.ClassActivity)
                        .AddText(confirmText)
                        .AddAdOption(Constant.LocStr.OK, "学校活动", delegate
                        {
                            // The option callback clears InvokeClassActivity so the next click
                            // opens a window again. It also sets AdInvokeClassActivity, so once
                            // InvokeClassActivity is set again the click shows the already-done
                            // dialog instead of another ad offer.
                            Life.CurrentLife.ClearTirggerBehavior("InvokeClassActivity");
                            Life.CurrentLife.TriggerBehavior("AdInvokeClassActivity");
                        })
                        .AddOption(Constant.LocStr.Cancel)
                        .Show();
                else
                    DialogFactory.Dialog(EnumDialogType.Dialog)
                        .SetTitle(Constant.LocStr.ClassActivity)
                        .AddText(desc)
                        .Show();
            }
            else
            {
                Debug.Log("班级活动界面打开");
                // Only a history count of exactly four opens the university window. Any other
                // count, including five or more, opens the class activity window, even though
                // counts above three switched the texts.
                if (LifePlayer.SelfPlayer.SchoolHistory.Count == 4)
                {
                    m_Parent.OpenUniversityActivityWindow();
                    return;
                }
                m_Parent.OpenClassActivityWindow();
            }
        }
        
        private void OnHonorBtnClick()
        {
            // A non-empty reward list hides the red point and opens ShowHonorPanel in Cover mode
            // with the rewards as user data. An empty list shows the no-honor dialog and leaves
            // the red point as it is.
            List<LifeReward> rewards = LifePlayer.SelfPlayer.GetStudyRewardsThisYear();
            if (rewards.Count > 0)
            {
                ShowRedPoint(false);
                CoreHotFix.UI.Open<ShowHonorPanel>(OpenMode.Cover, rewards);
            }
            else
            {
                DialogFactory.Dialog()
                    .SetTitle(CoreMain.Loc.GS("[Constant.LocStr.HornorThisYear]"))
                    .AddText(CoreMain.Loc.GS("[StudyCareerPanelLogic.noHornorThisYear]"))
                    .Show();
            }
        }

        private void OnQuitBtnClick()
        {
            string desc = string.Empty;
            string descMain = string.Empty;
            DescriptionDatabase descriptionDatabase = DatabaseSet.GetDatabase<DescriptionDatabase>();
            // Grades are grouped by school stage to pick the title. Every listed group takes its
            // body from QuitDescription. Any grade not listed, such as University1, falls to the
            // default branch and uses QuitUniversity.
            switch (LifePlayer.SelfPlayer.CurrentGrade)
            {
                case EnumGrade.NoGrade:
                    desc  = CoreMain.Loc.GS("[InfoUIGroupLogic.noDiploma]");
                    descMain= descriptionDatabase.CareerDescConfig.StudyDescription.QuitDescription.GetRandomElement();
                    break;
                case EnumGrade.Primary1:
                case EnumGrade.Primary2:
                case EnumGrade.Primary3:
                case EnumGrade.Primary4:
                case EnumGrade.Primary5:
                case EnumGrade.Primary6:
                    desc  = CoreMain.Loc.GS("[InfoUIGroupLogic.primarySchool]");
                    descMain= descriptionDatabase.CareerDescConfig.StudyDescription.QuitDescription.GetRandomElement();
                    break;
                case EnumGrade.Middle1:
                case EnumGrade.Middle2:
                case EnumGrade.Middle3:
                    desc  = CoreMain.Loc.GS("[InfoUIGroupLogic.middleSchool]");
                    descMain= descriptionDatabase.CareerDescConfig.StudyDescription.QuitDescription.GetRandomElement();
                    break;
                case EnumGrade.HighRepeat:
                case EnumGrade.High1:
                case EnumGrade.High2:
                case EnumGrade.High3:
                    desc  = CoreMain.Loc.GS("[InfoUIGroupLogic.highSchool]");
                    descMain= descriptionDatabase.CareerDescConfig.StudyDescription.QuitDescription.GetRandomElement();
                    break;
                default:
                    desc  = CoreMain.Loc.GS("[InfoUIGroupLogic.university]");
                    descMain= descriptionDatabase.CareerDescConfig.StudyDescription.QuitUniversity.GetRandomElement();
                    break;
            }
            
            // For grades ordered below University1, the literal token {0} in the body is replaced
            // with a relative's appellation. A living father is preferred, then a living mother,
            // and otherwise the family-members string is used. Other grades keep the body
            // unchanged, and text without the token is left as is.
            if (LifePlayer.SelfPlayer.CurrentGrade < EnumGrade.University1)
            {
                LifePlayer fatherPlayer = LifePlayer.SelfPlayer.Father;
                if (fatherPlayer != null && !fatherPlayer.IsDead)
                {
                    descMain = descMain.Replace("{0}", fatherPlayer.GetAppellationName());
                }
                else
                {
                    LifePlayer motherPlayer = LifePlayer.SelfPlayer.Mother;
                    if ( motherPlayer != null && !motherPlayer.IsDead)
                    {
                        descMain = descMain.Replace("{0}", motherPlayer.GetAppellationName());
                    }
                    else
                    {
                        descMain = descMain.Replace("{0}", CoreMain.Loc.GS("[RelationshipInteractionPanel.FamilyMembers]"));
                    }
                }
            }
            // The title is the stage string and the body the chosen description; no option or
            // callback is added, so this only informs and changes no state.
            DialogFactory.Dialog()
                .SetTitle(desc)
                .AddText(descMain)
                .Show();
        }
        
        /// <summary>
        /// Public so other code can show or hide the honor marker, for example after rewards
        /// change.
        /// </summary>
        public void ShowRedPoint(bool show)
        {
            m_honorRedPointImage.gameObject.SetActive(show);
        }
        #endregion
    }
}
