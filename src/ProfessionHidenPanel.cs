/*
 * Displays the player's current job in a panel: a business card, job info, a core-value label, and
 * a project of up to three card-choosing steps with a total-progress bar and a finish view. All
 * job data is read live from the self player's career path each time it is needed. OnInit binds
 * the buttons, fills every section through RefreshAll and subscribes to life events. OnOpen then
 * shows any expired-project dialog, the yearly reward tip and the current start-button label
 * before fading the form in. Life events for job change, project refresh and card choice re-run
 * parts of that refresh. The forced-refresh flag and the "CareerChooseOneCard" behavior flag are
 * the state shared between the event handlers and the open path.
 */
namespace HotFixUIForm
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using CatLib;
    using Wingjoy.Framework.Runtime;
    using Wingjoy.Framework.Runtime.HotFix;
    using Wingjoy.Framework.Runtime.HotFix.UI;
    using Wingjoy.Framework.Runtime.UI;
    using SecondLife.API;
    using SecondLife.Data;
    using Data = SecondLife.Data;
    using static SecondLife.Data.LifePlayer;
    using SecondLife.Definition.ConstantVariable;
    using SecondLife.Game.LifeAudio;
    using SecondLife.Game.LifeDatabase;
    using SecondLife.Game.LifeCareer;
    using SecondLife.Game.LifeCustomTip;
    using SecondLife.Game.LifeDialog;
    using SecondLife.Helper;
    using SecondLife.UI;
    using SecondLife.Game.LifeEvent;
    using TMPro;
    using HotFixUIForm.ProfessionHidenPanelNS;
    
    /// <summary>
    /// 职业隐藏界面
    /// </summary>
    [UIPrefabName(Name = "ProfessionHidenPanel")]
    public class ProfessionHidenPanel : UIFormBase
    {
        /// <summary>
        /// Re-reads the player's current job on every access rather than caching it, so each
        /// refresh sees the latest job; it is null when the player has no job, which RefreshAll
        /// checks before anything else reads it.
        /// </summary>
        public JobData CurrentJobData
        {
            get
            {
                return SelfPlayer.CareerPathData.CurrentJobData;
            }
        }
        
        /// <summary>
        /// Evaluated when the form object is constructed, using a null-conditional career id so
        /// construction does not throw without a job; RefreshAll overwrites it with the play
        /// template of the job current at that moment.
        /// </summary>
        public CareerPlayTemplate CareerPlay = Data.LifePlayer.GetCareerPlay(SelfPlayer.CareerPathData.CurrentJobData?.CareerId);

        CareerDatabase careerDatabase;
        /// <summary>
        /// Set by OnRefreshCareerProject from the event sender and consumed by
        /// CheckForeceRefreshTip on the next open, which shows the expired-project dialog once and
        /// clears it.
        /// </summary>
        bool careerPorjectForceRefresh;
        /// <summary>
        /// Title colour for steps that cannot be started now (finished or not yet open); the
        /// components are 0–255 channel values divided by 255 because Color takes 0–1 floats.
        /// </summary>
        private Color colorDisable;
        /// <summary>
        /// Title colour for the one step whose start button is currently shown.
        /// </summary>
        private Color colorEnable;

        [SerializeField]
        private BusinessCardUIGroup m_BusinessCardUIGroup;
        [SerializeField]
        private InfoUIGroup m_InfoUIGroup;
        [SerializeField]
        private BtnAreaUIGroup m_BtnAreaUIGroup;
        [SerializeField]
        private CompanyBenefitsWindowUIGroup m_CompanyBenefitsWindowUIGroup;
        [SerializeField]
        private DoCareerProjectWindowUIGroup m_DoCareerProjectWindowUIGroup;
        [SerializeField]
        private TextMeshProUGUI m_SkillLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_ExplainButton;
        [SerializeField]
        private TextMeshProUGUI m_JobTaskLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ProjectTimeLimitLbaelTextMeshProUGUI;
        [SerializeField]
        private Image m_JobProgressValueImage;
        [SerializeField]
        private TextMeshProUGUI m_JobProgressPercentTextTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_ProjectRootRectTransform;
        [SerializeField]
        private RectTransform m_Step1RootRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_Step1ContentTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Step1ProgressTextMeshProUGUI;
        [SerializeField]
        private Button m_StartStep1Button;
        [SerializeField]
        private TextMeshProUGUI m_Step1NotOpenTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_Step2RootRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_Step2ContentTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Step2ProgressTextMeshProUGUI;
        [SerializeField]
        private Button m_StartStep2Button;
        [SerializeField]
        private TextMeshProUGUI m_Step2NotOpenTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_Step3RootRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_Step3ContentTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Step3ProgressTextMeshProUGUI;
        [SerializeField]
        private Button m_StartStep3Button;
        [SerializeField]
        private TextMeshProUGUI m_Step3NotOpenTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_ProjectFinishRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_FinishLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_PercentLeftTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_FinishResultDescTextMeshProUGUI;
        [SerializeField]
        private Button m_ReturnButton;

        #region 注册方法
        /// <summary>
        /// Order matters: buttons are bound before RefreshAll so the step buttons already have
        /// handlers when the project view appears, and event registration comes last, after the
        /// base init.
        /// </summary>
        public override void OnInit(object userData)
        {
            careerPorjectForceRefresh = false;
            // Cached for the form's lifetime.
            careerDatabase = DatabaseSet.GetDatabase<CareerDatabase>();
            colorEnable = new Color(61f / 255f, 99f / 255f, 108f / 255f, 1);
            colorDisable = new Color(109f / 255f, 146f / 255f, 145f / 255f, 1);

            // 返回按钮
            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this);
            }, GameObject);
            
            BindBtns();
            
            // RefreshAll may close the form right away when there is no job, or when the job is a
            // student or no-profession type.
            RefreshAll();
            
            base.OnInit(userData);
            RegistryMsg();
        }

        /// <summary>
        /// The method is async only to await the fade, so everything before the await runs
        /// synchronously on open; the fade starts after all content has been set.
        /// </summary>
        public async override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            
            m_BusinessCardUIGroup.RefreshPersonHeadRaw();
            
            m_InfoUIGroup.OnOpen(userData);
            
            // Formats the project's year limit into the localized time-limit text; this needs a
            // current job with a project.
            m_ProjectTimeLimitLbaelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionHidenPanel.JobTimeLimit]"), CurrentJobData.CareerProject.YearLimit);
            
            // Chains the reward tip behind the expired-project notice: with the flag set,
            // ShowReward is handed to the dialog as its callback; otherwise it runs at once.
            CheckForeceRefreshTip(ShowReward);

            // Re-labels the active start button on every open, because the early-work behavior
            // flag may have changed since init.
            RefreStartWorkLabel();

            // 播放渐变动画
            await UIAnim.ShowFade(GameObject);
        }

        /// <summary>
        /// Runs at most once until the CheckNewCareerReward behavior is cleared, because it marks
        /// that behavior as triggered at the end.
        /// </summary>
        void ShowReward()
        {
            if (!Data.Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.CheckNewCareerReward))
            {
                var rewards = SelfPlayer.GetCareerRewardsThisYear();

                // The honor red point is shown only with more than one reward, while the reward
                // tip needs just one; for example, one reward shows the tip but no red point, and
                // three rewards show both.
                m_InfoUIGroup.ShowHonorRedPoint(rewards.Count > 1);
                
                if(rewards.Count>0) CustomTipFactory.Show<LifeShowGiveReward>(rewards);

                Data.Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.CheckNewCareerReward);
            }
        }

        /// <summary>
        /// job信息面板需要刷新，
        /// 比如当前任务完成的时候。需要外部调用刷新的时候使用
        /// </summary>
        public void RefreshJobInfo()
        {
            m_InfoUIGroup.RefreshInfo();
        }
        
        /// <summary>
        /// Full rebuild of the panel; the jobless, student and no-profession cases close the form
        /// instead of drawing anything.
        /// </summary>
        void RefreshAll()
        {
            if (CurrentJobData == null)
            {
                CoreHotFix.UI.Close(this);
                return;
            }
            
            if (CurrentJobData.CareerType == EnumCareerType.Student || CurrentJobData.CareerType == EnumCareerType.NoProff)
            {
                CoreHotFix.UI.Close(this);
                return;
            }

            m_BusinessCardUIGroup.RefreshBusinessCard();
            
            RefreshJobInfo();
            
            // CareerPlay must be refreshed before RefreshCoreValueUI, which reads its core-value
            // name.
            CareerPlay = Data.LifePlayer.GetCareerPlay(CurrentJobData.CareerId);

            RefreshCoreValueUI();

            RefreshProject();
        }

        /// <summary>
        /// Shows the project name and makes visible the step roots up to the project's step count;
        /// for example, Step = 2 shows roots 1 and 2 and hides root 3.
        /// </summary>
        void RefreshProject()
        {
            m_JobTaskLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[ProfessionHidenPanel.ProjectName]") + CurrentJobData.CareerProject.Name;
            
            m_Step1RootRectTransform.gameObject.SetActive(CurrentJobData.CareerProject.Step>=1);
            m_Step2RootRectTransform.gameObject.SetActive(CurrentJobData.CareerProject.Step >= 2);
            m_Step3RootRectTransform.gameObject.SetActive(CurrentJobData.CareerProject.Step >= 3);
            
            RefreshCardPool();
        }
        
        /// <summary>
        /// Shows the expired-project dialog with its audio once per forced refresh and then clears
        /// the flag, so a later open goes straight to the callback.
        /// </summary>
        void CheckForeceRefreshTip(Action callback)
        {
            if (careerPorjectForceRefresh)
            {
                var audioManager = App.Make<AudioManager>();
                audioManager.Play(EnumWorkAudio.StartNewProject);
                
                DialogFactory.Dialog(EnumDialogType.Plot)
                    .SetTitle(CoreMain.Loc.GS("[Event.Note]"))
                    .AddText(CoreMain.Loc.GS("[Career.ProjectExpired]"))
                    .Show(EnumDialogPriorityType.System, callback);
                careerPorjectForceRefresh = false;
            }
            else
            {
                callback?.Invoke();
            }
        }

        /// <summary>
        /// Draws the progress bar and picks which step is active from the number of cards already
        /// chosen compared with the project's step count.
        /// </summary>
        void RefreshCardPool()
        {
            int progress = CurrentJobData.CareerProject.GetTotalProgress();
            // Progress is an integer percent, so 45 becomes a fill of 0.45.
            m_JobProgressValueImage.fillAmount = progress * 1f * 0.01f;
            m_JobProgressPercentTextTextMeshProUGUI.text = string.Format("{0}%",progress);
            
            if (progress < 100)
            {
                //开始工作按钮
                int projectAllStepNum = CurrentJobData.CareerProject.Step; //职业卡池总步骤数
                int projectPlayStepNum = CurrentJobData.CareerProject.CardChoosed.Count;   //这个卡池已经完成的卡池数量
                
                //项目已经开始了，且进度不是100
                m_ProjectRootRectTransform.gameObject.SetActive(projectPlayStepNum != projectAllStepNum);
                //项目已经做完了，展示收尾界面 
                m_ProjectFinishRectTransform.gameObject.SetActive(projectPlayStepNum == projectAllStepNum);
                
                // When this behavior is already set this year, the start labels switch to the
                // early-work text and OnStartWorkClick asks for a cost before opening the work
                // window.
                var isTrigrAhead = Data.Life.CurrentLife.IsBehaviorTriggered("CareerChooseOneCard");
                
                // Nothing chosen yet: step 1 is active with its button, and steps 2 and 3 show
                // their not-open text.
                if (projectPlayStepNum == 0)
                {
                    m_StartStep1Button.gameObject.SetActive(true);
                    (m_StartStep1Button.transform.Find("StartStep1Label").GetComponent<TextMeshProUGUI>()).text = isTrigrAhead ? "提前工作" : "开始工作";
                    m_Step1RootRectTransform.Find("Step1Ttitle").GetComponent<TextMeshProUGUI>().color = colorEnable;
                    m_Step1ContentTextMeshProUGUI.gameObject.SetActive(false);
                    m_Step1ProgressTextMeshProUGUI.gameObject.SetActive(false);
                    m_Step1NotOpenTextMeshProUGUI.gameObject.SetActive(false);

                    m_StartStep2Button.gameObject.SetActive(false);
                    m_Step2RootRectTransform.Find("Step2Ttitle").GetComponent<TextMeshProUGUI>().color = colorDisable;
                    m_Step2ContentTextMeshProUGUI.gameObject.SetActive(false);
                    m_Step2ProgressTextMeshProUGUI.gameObject.SetActive(false);
                    m_Step2NotOpenTextMeshProUGUI.gameObject.SetActive(true);

                    m_StartStep3Button.gameObject.SetActive(false);
                    m_Step3RootRectTransform.Find("Step3Ttitle").GetComponent<TextMeshProUGUI>().color = colorDisable;
                    m_Step3ContentTextMeshProUGUI.gameObject.SetActive(false);
                    m_Step3ProgressTextMeshProUGUI.gameObject.SetActive(false);
                    m_Step3NotOpenTextMeshProUGUI.gameObject.SetActive(true);
                }
                else if (projectPlayStepNum == 1)
                {
                    // Step 1 done: its card title and progress are shown, step 2 becomes the
                    // active step, and step 3 stays not open.
                    CareerProject.CardChooseProgress tmpData = null;
                    //第一步进度已经完成
                    tmpData = CurrentJobData.CareerProject.CardChoosed[0];
                    m_StartStep1Button.gameObject.SetActive(false);
                    m_Step1RootRectTransform.Find("Step1Ttitle").GetComponent<TextMeshProUGUI>().color = colorDisable;
                    m_Step1ContentTextMeshProUGUI.gameObject.SetActive(true);
                    m_Step1ContentTextMeshProUGUI.text = tmpData.CardTitle;
                    m_Step1ProgressTextMeshProUGUI.gameObject.SetActive(true);
                    m_Step1ProgressTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionHidenPanel.ProjectProgress]"),tmpData.Progress);
                    m_Step1NotOpenTextMeshProUGUI.gameObject.SetActive(false);

                    m_StartStep2Button.gameObject.SetActive(true);
                    (m_StartStep2Button.transform.Find("StartStep2Label").GetComponent<TextMeshProUGUI>()).text = isTrigrAhead ? "提前工作" : "开始工作";
                    m_Step2RootRectTransform.Find("Step2Ttitle").GetComponent<TextMeshProUGUI>().color = colorEnable;
                    m_Step2ContentTextMeshProUGUI.gameObject.SetActive(false);
                    m_Step2ProgressTextMeshProUGUI.gameObject.SetActive(false);
                    m_Step2NotOpenTextMeshProUGUI.gameObject.SetActive(false);

                    m_StartStep3Button.gameObject.SetActive(false);
                    m_Step3RootRectTransform.Find("Step3Ttitle").GetComponent<TextMeshProUGUI>().color = colorDisable;
                    m_Step3ContentTextMeshProUGUI.gameObject.SetActive(false);
                    m_Step3ProgressTextMeshProUGUI.gameObject.SetActive(false);
                    m_Step3NotOpenTextMeshProUGUI.gameObject.SetActive(true);
                }
                else if (projectPlayStepNum == projectAllStepNum)
                {
                    ShowFinishUI(progress);
                }
                else if (projectPlayStepNum == 2)
                {
                    // Two cards chosen in a three-step project: steps 1 and 2 show their chosen
                    // card title and progress, and step 3 gets the start button.
                    CareerProject.CardChooseProgress tmpData = null;
                    //已经玩了第一步
                    tmpData = CurrentJobData.CareerProject.CardChoosed[0];
                    m_StartStep1Button.gameObject.SetActive(false);
                    m_Step1RootRectTransform.Find("Step1Ttitle").GetComponent<TextMeshProUGUI>().color = colorDisable;
                    m_Step1ContentTextMeshProUGUI.gameObject.SetActive(true);
                    m_Step1ContentTextMeshProUGUI.text = tmpData.CardTitle;
                    m_Step1ProgressTextMeshProUGUI.gameObject.SetActive(true);
                    m_Step1ProgressTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionHidenPanel.ProjectProgress]"), tmpData.Progress);
                    m_Step1NotOpenTextMeshProUGUI.gameObject.SetActive(false);
                    
                    //已经玩了第二步
                    tmpData = CurrentJobData.CareerProject.CardChoosed[1];
                    m_StartStep2Button.gameObject.SetActive(false);
                    m_Step2RootRectTransform.Find("Step2Ttitle").GetComponent<TextMeshProUGUI>().color = colorDisable;
                    m_Step2ContentTextMeshProUGUI.gameObject.SetActive(true);
                    m_Step2ContentTextMeshProUGUI.text = tmpData.CardTitle;
                    m_Step2ProgressTextMeshProUGUI.gameObject.SetActive(true);
                    m_Step2ProgressTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionHidenPanel.ProjectProgress]"), tmpData.Progress);
                    m_Step2NotOpenTextMeshProUGUI.gameObject.SetActive(false);

                    //第三步
                    m_StartStep3Button.gameObject.SetActive(true);
                    (m_StartStep3Button.transform.Find("StartStep3Label").GetComponent<TextMeshProUGUI>()).text = isTrigrAhead ? "提前工作" : "开始工作";
                    m_Step3RootRectTransform.Find("Step3Ttitle").GetComponent<TextMeshProUGUI>().color = colorEnable;
                    m_Step3ContentTextMeshProUGUI.gameObject.SetActive(false);
                    m_Step3ProgressTextMeshProUGUI.gameObject.SetActive(false);
                    m_Step3NotOpenTextMeshProUGUI.gameObject.SetActive(false);
                }
                else if (projectPlayStepNum == 3)
                {
                    // With three cards chosen and a step count other than three, the finish view
                    // is shown as well; any other count reaches the exception below.
                    ShowFinishUI(progress);
                }
                else throw new Exception("不会出现的情况");
            }
            else
            {
                //项目已经100了
                ShowFinishUI(progress);
            }
        }

        /// <summary>
        /// Repeats the branch order of RefreshCardPool but only rewrites the label of the currently
        /// active start button; when every step is done it shows the finish view instead.
        /// </summary>
        void RefreStartWorkLabel()
        {
            var progress = CurrentJobData.CareerProject.GetTotalProgress();

            if (progress < 100)
            {
                var isTrigrAhead = Data.Life.CurrentLife.IsBehaviorTriggered("CareerChooseOneCard");
                var projectPlayStepNum = CurrentJobData.CareerProject.CardChoosed.Count;   //这个卡池已经完成的卡池数量
                var projectAllStepNum = CurrentJobData.CareerProject.Step;
                
                if (projectPlayStepNum == 0)
                {
                    m_StartStep1Button.transform.Find("StartStep1Label").GetComponent<TextMeshProUGUI>().text = isTrigrAhead ? "提前工作" : "开始工作";
                }
                else if (projectPlayStepNum == 1)
                {
                    m_StartStep2Button.transform.Find("StartStep2Label").GetComponent<TextMeshProUGUI>().text = isTrigrAhead ? "提前工作" : "开始工作";
                }
                else if (projectPlayStepNum == projectAllStepNum)
                {
                    ShowFinishUI(progress);
                }
                else if (projectPlayStepNum == 2)
                {
                    //第三步
                    m_StartStep3Button.transform.Find("StartStep3Label").GetComponent<TextMeshProUGUI>().text = isTrigrAhead ? "提前工作" : "开始工作";
                }
            }
        }

        /// <summary>
        /// Plays the finish audio on every call, including from RefreshCardPool and
        /// RefreshStartWorkLabel during a single open.
        /// </summary>
        public void ShowFinishUI(int progress)
        {
            var audioManager = App.Make<AudioManager>();
            audioManager.Play(EnumWorkAudio.Finish);
            
            m_ProjectRootRectTransform.gameObject.SetActive(false);
            m_ProjectFinishRectTransform.gameObject.SetActive(true);
            
            
            // 百分之百完成情况
            m_PercentLeftTextMeshProUGUI.gameObject.SetActive(progress < 100);
            // Below 100 percent the remaining share is shown; for example, progress 80 displays 20
            // in the localized remaining-progress text.
            if (progress < 100)
            {
                m_FinishLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[ProfessionHidenPanel.ProjectFinishNot]");
                m_PercentLeftTextMeshProUGUI.text =
                    string.Format(CoreMain.Loc.GS("[ProfessionHidenPanel.ProjectFinishProgress]"), 100 - progress);
            }
            else
            {
                m_FinishLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[ProfessionHidenPanel.ProjectFinish]");
            }

            // The result text is the user data stored with the ProjectFinish behavior; when it is
            // missing or empty, the description keeps whatever text it already had.
            var datastr = Data.Life.CurrentLife.GetTriggerBehaviorUserData("ProjectFinish") as string;
            if (!string.IsNullOrEmpty(datastr))
            {
                InputFinishResultDesc(datastr);
            }
        }
        
        public void InputFinishResultDesc(string str)
        {
            m_FinishResultDescTextMeshProUGUI.text = str;
        }
        
        /// <summary>
        /// Event names are built from the self player's ID, so each form only hears its own
        /// player's events; for example, ID 5 gives "Player5RefreshCareerProject".
        /// </summary>
        void RegistryMsg()
        {
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PlayerCurrentJobChangeFormat, SelfPlayer.ID), OnJobChange);
            CustomHelper.LifeEventDispatcherRegiter(string.Format("Player{0}RefreshCareerProject", SelfPlayer.ID), OnRefreshCareerProject, true);
            CustomHelper.LifeEventDispatcherRegiter(string.Format("Player{0}CareerCardChoose", SelfPlayer.ID), OnCareerCardChoose);
            RegisterUIMessageReceiver(Constant.UIMsg.RefreshSelfCoreValue, RefreshSelfCoreValueReceiver);
        }
        
        /// <summary>
        /// The names and handlers here must match RegistryMsg exactly, or the listeners stay
        /// attached.
        /// </summary>
        void RemoveMsg()
        {
            CustomHelper.LifeEventRemoveListener(string.Format(Constant.UIMsg.PlayerCurrentJobChangeFormat, SelfPlayer.ID), OnJobChange);
            CustomHelper.LifeEventRemoveListener(string.Format("Player{0}RefreshCareerProject", SelfPlayer.ID), OnRefreshCareerProject);
            CustomHelper.LifeEventRemoveListener(string.Format("Player{0}CareerCardChoose", SelfPlayer.ID), OnCareerCardChoose);
            RemoveUIMessageReceiver(Constant.UIMsg.RefreshSelfCoreValue, RefreshSelfCoreValueReceiver);
        }
        #endregion

        #region UI辅助刷新方法
        void RefreshCoreValueUI()
        {
            // With no play template the name part is empty and the text starts with the colon.
            m_SkillLabelTextMeshProUGUI.text = $"{CareerPlay?.CoreValueName}:{SelfPlayer.CareerCoreValue}";
        }
        #endregion

        #region 按钮添加——事件回调
        void OnJobChange(object sender, EventArgs eventArgs)
        {
            RefreshAll();
        }
        
        /// <summary>
        /// Skips student and no-profession jobs, which have no project view.
        /// </summary>
        void OnRefreshCareerProject(object sender, EventArgs eventArgs)
        {
            if (CurrentJobData.CareerType == EnumCareerType.Student || CurrentJobData.CareerType == EnumCareerType.NoProff)
            {
                return;
            }
            // The sender must be a boxed bool; true makes the next open show the expired-project
            // dialog.
            careerPorjectForceRefresh = (bool)sender;
            // Clearing the early-work behavior for the new project makes the start labels and
            // OnStartWorkClick go back to the normal free start.
            Data.Life.CurrentLife.ClearTirggerBehavior("CareerChooseOneCard");
            RefreshProject();
        }

        /// <summary>
        /// After a card is chosen only the step and progress area needs redrawing.
        /// </summary>
        void OnCareerCardChoose(object sender, EventArgs eventArgs)
        {
            RefreshCardPool();
        }

        /// <summary>
        /// 第几步的开始工作按钮被按下，这里执行开始工作时候的，职业卡池的逻辑
        /// </summary>
        /// <param name="index"></param>
        void OnStartWorkClick(int index)
        {
            // Once the early-work behavior is set, starting another step goes through a dialog:
            // the ad option opens the work window for free, the second option costs 7 project
            // resources, and the last option does nothing.
            if (Data.Life.CurrentLife.IsBehaviorTriggered("CareerChooseOneCard"))
            {
                //如果已经提前抽卡了，要开始下一步的工作
                int curNum = Data.LifePlayer.SelfPlayer.CareerPathData.CurrentJobData.CareerProject.ResourceNum;
                DialogFactory.Dialog(EnumDialogType.System)
                    .SetTitle("提前工作")
                    .AddText(string.Format("本年的工作内容已完成，项目组正在休假，提前开始工作需要花费7点项目组资源\n(当前持有{0}点项目组资源)", curNum))
                    .AddAdOption("免费召集", "项目免费召集", ()=>{
                        m_DoCareerProjectWindowUIGroup.Open(index);
                    })
                    .AddOption("召集组员", () => {
                        // For example, with 9 points the player pays 7 and the window opens,
                        // leaving 2; with 6 points a notice is shown and nothing is spent.
                        if (curNum >= 7)
                        {
                            Data.LifePlayer.ModifyCareerProjectResourceNum(SelfPlayer, -7);
                            m_DoCareerProjectWindowUIGroup.Open(index);
                        }
                        else
                        {
                            //提示不够
                            DialogFactory.Dialog(EnumDialogType.Plot)
                                .SetTitle("提前工作")
                                .AddText("你目前的资源不足7点，无法提前工作")
                                .Show(EnumDialogPriorityType.System);
                        }
                       
                    })
                    .AddOption(Constant.LocStr.LetMeThink, null)
                    .Show(EnumDialogPriorityType.System);

                return;
            }
            // Without early work the step window opens directly with the 1-based step index.
            m_DoCareerProjectWindowUIGroup.Open(index);
        }

        #endregion

        #region UI块 事件绑定
        public void OpenBenefitsWindow()
        {
            m_CompanyBenefitsWindowUIGroup.Open(null);
        }
        
        /// <summary>
        /// Each button is cleared before binding so that a repeated init does not add duplicate
        /// handlers; the step buttons pass indexes 1 to 3, matching the step roots.
        /// </summary>
        void BindBtns()
        {
            m_ExplainButton.onClick.RemoveAllListeners();
            m_ExplainButton.AddListenerWithAudio(() =>
            {
                DialogFactory.Dialog(EnumDialogType.Plot)
                    .SetTitle(Constant.LocStr.Proffesion)
                    .AddText(DatabaseSet.GetDatabase<DescriptionDatabase>().CareerDescConfig.JobDescription.CareerCoreValueDesc)
                    .Show(EnumDialogPriorityType.System);
            });

            m_StartStep1Button.onClick.RemoveAllListeners();
            m_StartStep1Button.AddListenerWithAudio(() =>
            {
                OnStartWorkClick(1);
            });
            
            m_StartStep2Button.onClick.RemoveAllListeners();
            m_StartStep2Button.AddListenerWithAudio(() =>
            {
                OnStartWorkClick(2);
            });
            
            m_StartStep3Button.onClick.RemoveAllListeners();
            m_StartStep3Button.AddListenerWithAudio(() =>
            {
                OnStartWorkClick(3);
            });
        }
        
        #endregion
        
        void RefreshSelfCoreValueReceiver(object data)
        {
            RefreshCoreValueUI();
        }

        /// <summary>
        /// Resolves every widget by hierarchy path under the form's transform, so these path
        /// strings, misspellings included, must match the prefab; a missing path makes the
        /// following GetComponent call fail.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            // Each sub-group is created, bound to its child object and then bound to this form as
            // parent, before InitSubUIGroup calls OnInit on it.
            m_BusinessCardUIGroup = Activator.CreateInstance<BusinessCardUIGroup>();
            m_BusinessCardUIGroup.BindGameObject(Transform.Find("BusinessCard").gameObject);
            m_BusinessCardUIGroup.BindParent(this);
            m_InfoUIGroup = Activator.CreateInstance<InfoUIGroup>();
            m_InfoUIGroup.BindGameObject(Transform.Find("Info").gameObject);
            m_InfoUIGroup.BindParent(this);
            m_BtnAreaUIGroup = Activator.CreateInstance<BtnAreaUIGroup>();
            m_BtnAreaUIGroup.BindGameObject(Transform.Find("BtnArea").gameObject);
            m_BtnAreaUIGroup.BindParent(this);
            m_CompanyBenefitsWindowUIGroup = Activator.CreateInstance<CompanyBenefitsWindowUIGroup>();
            m_CompanyBenefitsWindowUIGroup.BindGameObject(Transform.Find("CompanyBenefitsWindow").gameObject);
            m_CompanyBenefitsWindowUIGroup.BindParent(this);
            m_DoCareerProjectWindowUIGroup = Activator.CreateInstance<DoCareerProjectWindowUIGroup>();
            m_DoCareerProjectWindowUIGroup.BindGameObject(Transform.Find("DoCareerProjectWindow").gameObject);
            m_DoCareerProjectWindowUIGroup.BindParent(this);
            m_SkillLabelTextMeshProUGUI = Transform.Find("Desk/SkillLabel").GetComponent<TextMeshProUGUI>();
            m_ExplainButton = Transform.Find("Desk/SkillLabel/Explain").GetComponent<Button>();
            m_JobTaskLabelTextMeshProUGUI = Transform.Find("Desk/JobTaskLabel").GetComponent<TextMeshProUGUI>();
            m_ProjectTimeLimitLbaelTextMeshProUGUI = Transform.Find("Desk/ProjectTimeLimitLbael").GetComponent<TextMeshProUGUI>();
            m_JobProgressValueImage = Transform.Find("Desk/JobProgress/JobProgressValue").GetComponent<Image>();
            m_JobProgressPercentTextTextMeshProUGUI = Transform.Find("Desk/JobProgress/JobProgressPercentText").GetComponent<TextMeshProUGUI>();
            m_ProjectRootRectTransform = Transform.Find("Desk/ProjectRoot").GetComponent<RectTransform>();
            m_Step1RootRectTransform = Transform.Find("Desk/ProjectRoot/Step1Root").GetComponent<RectTransform>();
            m_Step1ContentTextMeshProUGUI = Transform.Find("Desk/ProjectRoot/Step1Root/Step1Content").GetComponent<TextMeshProUGUI>();
            m_Step1ProgressTextMeshProUGUI = Transform.Find("Desk/ProjectRoot/Step1Root/Step1Progress").GetComponent<TextMeshProUGUI>();
            m_StartStep1Button = Transform.Find("Desk/ProjectRoot/Step1Root/StartStep1").GetComponent<Button>();
            m_Step1NotOpenTextMeshProUGUI = Transform.Find("Desk/ProjectRoot/Step1Root/Step1NotOpen").GetComponent<TextMeshProUGUI>();
            m_Step2RootRectTransform = Transform.Find("Desk/ProjectRoot/Step2Root").GetComponent<RectTransform>();
            m_Step2ContentTextMeshProUGUI = Transform.Find("Desk/ProjectRoot/Step2Root/Step2Content").GetComponent<TextMeshProUGUI>();
            m_Step2ProgressTextMeshProUGUI = Transform.Find("Desk/ProjectRoot/Step2Root/Step2Progress").GetComponent<TextMeshProUGUI>();
            m_StartStep2Button = Transform.Find("Desk/ProjectRoot/Step2Root/StartStep2").GetComponent<Button>();
            m_Step2NotOpenTextMeshProUGUI = Transform.Find("Desk/ProjectRoot/Step2Root/Step2NotOpen").GetComponent<TextMeshProUGUI>();
            m_Step3RootRectTransform = Transform.Find("Desk/ProjectRoot/Step3Root").GetComponent<RectTransform>();
            m_Step3ContentTextMeshProUGUI = Transform.Find("Desk/ProjectRoot/Step3Root/Step3Content").GetComponent<TextMeshProUGUI>();
            m_Step3ProgressTextMeshProUGUI = Transform.Find("Desk/ProjectRoot/Step3Root/Step3Progress").GetComponent<TextMeshProUGUI>();
            m_StartStep3Button = Transform.Find("Desk/ProjectRoot/Step3Root/StartStep3").GetComponent<Button>();
            m_Step3NotOpenTextMeshProUGUI = Transform.Find("Desk/ProjectRoot/Step3Root/Step3NotOpen").GetComponent<TextMeshProUGUI>();
            m_ProjectFinishRectTransform = Transform.Find("Desk/ProjectFinish").GetComponent<RectTransform>();
            m_FinishLabelTextMeshProUGUI = Transform.Find("Desk/ProjectFinish/FinishLabel").GetComponent<TextMeshProUGUI>();
            m_PercentLeftTextMeshProUGUI = Transform.Find("Desk/ProjectFinish/PercentLeft").GetComponent<TextMeshProUGUI>();
            m_FinishResultDescTextMeshProUGUI = Transform.Find("Desk/ProjectFinish/FinishResultDesc").GetComponent<TextMeshProUGUI>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// Forwards init to the five sub-groups after the base call, in the same order they were
        /// installed.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            m_BusinessCardUIGroup.OnInit(userData);
            m_InfoUIGroup.OnInit(userData);
            m_BtnAreaUIGroup.OnInit(userData);
            m_CompanyBenefitsWindowUIGroup.OnInit(userData);
            m_DoCareerProjectWindowUIGroup.OnInit(userData);
        }

        /// <summary>
        /// Forwards the per-frame update to every sub-group, in the same order as init.
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            m_BusinessCardUIGroup.OnUpdate();
            m_InfoUIGroup.OnUpdate();
            m_BtnAreaUIGroup.OnUpdate();
            m_CompanyBenefitsWindowUIGroup.OnUpdate();
            m_DoCareerProjectWindowUIGroup.OnUpdate();
        }

        /// <summary>
        /// Forwards the form-open notice to the sub-groups.
        /// </summary>
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            m_BusinessCardUIGroup.OnFormOpen(userData);
            m_InfoUIGroup.OnFormOpen(userData);
            m_BtnAreaUIGroup.OnFormOpen(userData);
            m_CompanyBenefitsWindowUIGroup.OnFormOpen(userData);
            m_DoCareerProjectWindowUIGroup.OnFormOpen(userData);
        }

        /// <summary>
        /// Releases all five sub-groups after the base dispose.
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_BusinessCardUIGroup.Release();
            m_InfoUIGroup.Release();
            m_BtnAreaUIGroup.Release();
            m_CompanyBenefitsWindowUIGroup.Release();
            m_DoCareerProjectWindowUIGroup.Release();
        }
    }
}
