/*
 * Runs the main screen's button bar and player header: it fills in the name, location, house and
 * car markers and identity label from the current player, and rewires the job button for each life
 * status. OnInit loads the sprite atlas, then registers event handlers, then binds the buttons, so
 * the atlas exists before BindIdentityType picks sprites. The next-year button sends a next-year
 * command, flushes history and the repository, and starts a one-second cooldown that hands off to
 * the parent panel through its YearEndState field. SetNextYearBntState and SetPlayerDeadState set
 * enabled and interactable flags, and prison rules are applied last so they override both.
 */
using System.Collections;
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeWeekOrder;
using SecondLife.Helper;
using SecondLife.UI;
using static Wingjoy.Framework.Runtime.HotFix.CoreHotFix;
using EventArgs = System.EventArgs;

namespace HotFixUIForm.MainCanvasPanelNS
{
    public class MainButtonsUIGroup : UIGroupBase
    {
        [SerializeField]
        private MainCanvasPanel m_Parent;
        
        [SerializeField]
        private RectTransform m_MainButtonsRectTransform;

        [SerializeField]
        private Button m_JobButton;

        [SerializeField]
        private RectTransform m_RedPointRectTransform; 

        [SerializeField]
        private Button m_AssetButton;

        [SerializeField]
        private Image m_AssetRedImage;

        [SerializeField]
        private Button m_RelationshipButton;

        [SerializeField]
        private Button m_ActivityButton;

        [SerializeField]
        private Image m_ActivityImage;

        [SerializeField]
        private Button m_NextYearButton;

        [SerializeField]
        private Image m_NextYearIconImage;

        [SerializeField]
        private TextMeshProUGUI m_LocationLabelTextMeshProUGUI;

        [SerializeField]
        private Image m_HadHouseImage;

        [SerializeField] 
        private TextMeshProUGUI m_NameLabelTextMeshProUGUI;
        
        [SerializeField]
        private Image m_ProffessionImage;

        [SerializeField]
        private TextMeshProUGUI m_ProffessionLabelTextMeshProUGUI;

        /// <summary>
        /// One WaitForSeconds instance is reused by every cooldown run, so each run waits the same
        /// one second.
        /// </summary>
        private WaitForSeconds nextYearCoolTime = new WaitForSeconds(1);

        /// <summary>
        /// Filled by InitResourceCache during OnInit. Every sprite swap in BindIdentityType and
        /// SetPlayerDeadState reads from it, so those calls need OnInit to have run first.
        /// </summary>
        private SpriteAtlas mainInterfaceAtlas;

        /// <summary>
        /// Holds the running cooldown so that SetNextYearBntState(true) can stop it early. It is
        /// null when no cooldown is running or after one has been stopped.
        /// </summary>
        private Coroutine m_NextYearCoolCoroutine;
        
        public override void InstallField()
        {
            base.InstallField();
            // Each child is found by a fixed path. If a child is renamed, Transform.Find returns
            // null and the chained GetComponent call throws a NullReferenceException.
            m_MainButtonsRectTransform = Transform.GetComponent<RectTransform>();
            m_JobButton = Transform.Find("Job").GetComponent<Button>();
            m_RedPointRectTransform = Transform.Find("Job/RedPoint").GetComponent<RectTransform>();
            m_AssetButton = Transform.Find("Asset").GetComponent<Button>();
            m_AssetRedImage = Transform.Find("Asset/AssetRed").GetComponent<Image>();
            m_RelationshipButton = Transform.Find("Relationship").GetComponent<Button>();
            m_ActivityButton = Transform.Find("Activity").GetComponent<Button>();
            m_ActivityImage = Transform.Find("Activity").GetComponent<Image>();
            m_NextYearButton = Transform.Find("NextYear").GetComponent<Button>();
            m_NextYearIconImage = Transform.Find("NextYear/NextYearIcon").GetComponent<Image>();
            m_LocationLabelTextMeshProUGUI = Transform.Find("LocationBg/LocationLabel").GetComponent<TextMeshProUGUI>();
            m_HadHouseImage = Transform.Find("LocationBg/HadHouse").GetComponent<Image>();
            m_NameLabelTextMeshProUGUI = Transform.Find("PlayerNameBg/NameLabel").GetComponent<TextMeshProUGUI>();
            m_ProffessionImage = Transform.Find("Proffession").GetComponent<Image>();
            m_ProffessionLabelTextMeshProUGUI = Transform.Find("Proffession/ProffessionLabel").GetComponent<TextMeshProUGUI>();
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

        public virtual void BindParent(MainCanvasPanel parent)
        {
            m_Parent = parent;
        }

       

        /// <summary>
        /// These services are resolved from the container on every access and are not cached in
        /// fields.
        /// </summary>
        private IRepository Repository => App.Make<IRepository>();
        private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();
        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();
        private IMessageBus MessageBus => App.Make<IMessageBus>();
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            
            // The order matters: the atlas must be loaded before BindBtns calls BindIdentityType,
            // which sets sprites from it.
            InitResourceCache();
            RegistryUIMsg();
            BindBtns();
        }

        /// <summary>
        /// 刷新UI
        /// </summary>
        public void Refesh()
        {
            // Re-reads all header state from SelfPlayer. Call this after the player changes; the
            // event handlers registered below only update parts of the header.
            m_NameLabelTextMeshProUGUI.text = LifePlayer.SelfPlayer.FullName;
            m_LocationLabelTextMeshProUGUI.text = LifePlayer.SelfPlayer.CurrentArea.FullAreaName;
            m_HadHouseImage.gameObject.SetActive(LifePlayer.SelfPlayer.IsHaveRealStateInCurrentCity);
            m_ProffessionLabelTextMeshProUGUI.text = GetIdentityDesc();
            // The car marker is found as a sibling of the house marker under LocationBg on every
            // refresh, not cached in InstallField.
            m_HadHouseImage.transform.parent.Find("HadCar").gameObject.SetActive(LifePlayer.SelfPlayer.IsHaveCarInCurrentCity);
            // The dead state is applied first. The prison check then overwrites the location label
            // set above by appending the prison suffix to the full area name.
            SetPlayerDeadState(LifePlayer.SelfPlayer.IsDead);
            if (LifePlayer.SelfPlayer.IsPrisoner())
            {
                m_LocationLabelTextMeshProUGUI.text = LifePlayer.SelfPlayer.CurrentArea.FullAreaName + "监狱";
            }
        }

        private void InitResourceCache()
        {
            mainInterfaceAtlas = DatabaseSet.GetAsset<SpriteAtlas>("MainInterface");
        }

        private void RegistryUIMsg()
        {
            // Rebinds the job button whenever this message arrives, so a change in life status
            // gets the matching sprite and click handler.
            RegisterUIMessageReceiver("RefreshIdentityButton", (data) => { BindIdentityType(); });
            CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.RedPointStudyCareerPanel, ShowRedPoint);
            CustomHelper.LifeEventDispatcherRegiter("IGotoPrimarySchoolTip", OnIGotoPrimarySchool);
            CustomHelper.LifeEventDispatcherRegiter("IGotoMidSchoolTip", OnIGotoMiddleSchool);
            // The event name is built from the player ID at registration time, so this handler
            // only follows the player who was SelfPlayer during OnInit. It shows CityName rather
            // than FullAreaName and leaves the car marker untouched.
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.CurrentCityChangeFormat, LifePlayer.SelfPlayer.ID), (sender, args) =>
            {
                m_LocationLabelTextMeshProUGUI.text = LifePlayer.SelfPlayer.CurrentArea.CityName;
                m_HadHouseImage.gameObject.SetActive(LifePlayer.SelfPlayer.IsHaveRealStateInCurrentCity);
            });
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PlayerCurrentJobChangeFormat, LifePlayer.SelfPlayer.ID), (sneder, args) =>
            {
                m_ProffessionLabelTextMeshProUGUI.text = GetIdentityDesc();
            }, true);
            // On death, a dialog opens whose OK option starts the death review. Passing true to
            // SetNextYearBntState also stops any running cooldown, so the button, now used for a
            // new life, can be clicked at once.
            CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.MainPanelPlayerDeadState, (sender, args) =>
            {
                DialogFactory.Dialog(EnumDialogType.Common, EnumDialogStyle.Dead).SetTitle(LifePlayer.SelfPlayer.DeadTitle).AddText(LifePlayer.SelfPlayer.DeadContent).AddOption(Constant.LocStr.OK, () =>
                {
                    Debug.Log("进入死亡回溯");
                    CustomHelper.LifeEventDispatcherRaiseEvent(Constant.UIMsg.StartDeathReview, null, null);
                }).Show();
                SetPlayerDeadState(true);
                SetNextYearBntState(true);
            }, true);
            CustomHelper.LifeEventDispatcherRegiter("ShowAssetRedPoint", (sender, e) =>
            {
                // A null sender counts as "show". Any other sender must be a boxed bool, or the
                // cast throws an InvalidCastException.
                m_AssetRedImage.gameObject.SetActive(sender == null || (bool)sender);
            });
            CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.InPrisonChangeBtnState, InPrisonChangeBtnState);
        }
        

        private void BindBtns()
        {
            // While the player is dead, this button opens StarMapPreditPanel if talent is
            // unlocked, and otherwise calls ContinueOrNewLife. While the player is alive, it
            // advances the year.
            CustomHelper.AddListenerWithAudio(m_NextYearButton, () =>
            {
                if (LifePlayer.SelfPlayer.IsDead)
                {
                    var unlockData = App.Make<UnlockData>();
                    if (unlockData.UnLockTalent)  
                    {
                        UI.Open<StarMapPreditPanel>();
                    }
                    else
                    {
                        LifePlayer.SelfPlayer.ContinueOrNewLife();  
                    }  
                }
                else
                {
                    // YearEndState is reset to 0 before the cooldown starts, so the cooldown's
                    // later check for 3 only sees a value set during this year's end.
                    m_Parent.YearEndState = 0;
                    m_NextYearCoolCoroutine =  CustomHelper.MonoBridge.DoCoroutine(NextYearCool());
                    NextYear();
                }
            }, true);
            CustomHelper.AddOpenPanelButtonListener(m_RelationshipButton, () =>
            {
                // Opening relationships from prison clears the pending prison-call flag first.
                if (LifePlayer.SelfPlayer.IsPrisoner())
                {
                    LifePlayer.SelfPlayer.InPrisonData.IsPrisonCall = false;  
                }
                UI.Open<RelationshipPanel>();
            }, m_Parent.GameObject, EnumSfxAudio.VfxPanelOpen, m_Parent.HidePlayerModel);
            
            CustomHelper.AddListenerWithAudio(m_ActivityButton, async () =>
            {
                if (LifePlayer.SelfPlayer.IsDead)
                {
                    m_Parent.HidePlayerModel();
                    OpenTombstoneByIdx();
                }
                else
                {
                    // Players under age 3 get a tip instead of the panel, but only while
                    // CustomHelper.DebugClose is true.
                    if (LifePlayer.SelfPlayer.Age.Value < 3 && CustomHelper.DebugClose)
                    {
                        DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.None).SetTitle(CoreMain.Loc.GS("[ActivityPanelLogic.Activity]"))
                            .AddText(CoreMain.Loc.GS("[ActivityPanelLogic.AgeLimit]")).Show();
                    }
                    else
                    {
                        m_Parent.HidePlayerModel();
                        // Waits for the parent panel to fade out before opening ActivityPanel,
                        // which is why this handler is async.
                        await m_Parent.GameObject.HideFade();
                        UI.Open<ActivityPanel>();
                    }
                }
            }, true);
            CustomHelper.AddOpenPanelButtonListener(m_AssetButton, () =>
            {
                // Clicking the asset button clears its red dot before the property panel opens.
                m_AssetRedImage.gameObject.SetActive(false);
                UI.Open<PropertyPanel>();
            }, m_Parent.GameObject, EnumSfxAudio.VfxPanelOpen, m_Parent.HidePlayerModel);
            BindIdentityType();
        }

        private void BindIdentityType()
        {
            // Clears listeners added in code so that rebinding on each status change does not
            // stack handlers. For the Dead status, nothing is added back, so the button does
            // nothing.
            m_JobButton.onClick.RemoveAllListeners();
            switch (LifePlayer.SelfPlayer.LifeStatus)
            {
                //童年
                case EnumLifeStatus.Child:
                    m_JobButton.transform.GetComponent<Image>().sprite =
                        mainInterfaceAtlas.GetSprite("Button_MainInterface_childhood");
                    CustomHelper.AddListenerWithAudio(m_JobButton, () =>
                    {
                        CustomHelper.LifeEventDispatcherRaiseEvent(Constant.UIMsg.RedPointStudyCareerPanel, false);
                        // The button disables itself and is passed with the player to
                        // PropertyWindow. Nothing in this class re-enables it until
                        // SetNextYearBntState(true) runs.
                        m_JobButton.enabled = false;
                        UI.Open<PropertyWindow>(OpenMode.Cover, new KeyValuePair<LifePlayer, Button>(LifePlayer.SelfPlayer, m_JobButton));
                    }, false);
                    break;
                case EnumLifeStatus.Student:
                    m_JobButton.transform.GetComponent<Image>().sprite =
                        mainInterfaceAtlas.GetSprite("Button_MainInterface_Stundent");
                    // Students outside their university's area get an explanatory dialog instead
                    // of StudyCareerPanel.
                    if (LifePlayer.SelfPlayer.IsInUniversityArea())
                    {
                        CustomHelper.AddOpenPanelButtonListener(m_JobButton, () =>
                        {
                            CustomHelper.LifeEventDispatcherRaiseEvent(Constant.UIMsg.RedPointStudyCareerPanel, false);
                            UI.Open<StudyCareerPanel>(OpenMode.TopSwitch, LifePlayer.SelfPlayer);
                        }, m_Parent.GameObject, EnumSfxAudio.VfxPanelOpen, m_Parent.HidePlayerModel);
                    }
                    else
                    {
                        CustomHelper.AddBtnListenerWithAudio(m_JobButton, () =>
                        {
                            DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.EducationTip).SetTitle("学业")
                                .AddText("你当前不在学校所在城市，无法进行学业！").Show();
                        }, EnumSfxAudio.VfxPanelOpen);
                    }
                    break;
                case EnumLifeStatus.NoJob:
                    m_JobButton.transform.GetComponent<Image>().sprite =
                        mainInterfaceAtlas.GetSprite("Button_MainInterface_Unemployed");
                    CustomHelper.AddOpenPanelButtonListener(m_JobButton, ()=>
                    {
                        CustomHelper.LifeEventDispatcherRaiseEvent(Constant.UIMsg.RedPointStudyCareerPanel, false);
                        // Players with no university name go to the general talent market; the
                        // others go to the company-choice panel. The Retired case below uses the
                        // same rule.
                        if (string.IsNullOrEmpty(LifePlayer.SelfPlayer.UniversityName))
                        {
                            UI.Open<TalentMarketPanel>();
                        }
                        else
                        {
                            UI.Open<TalentMarketChooseCompanyPanel>();
                        }
                    }, m_Parent.GameObject, EnumSfxAudio.VfxPanelOpen, m_Parent.HidePlayerModel);
                    break;
                case EnumLifeStatus.Occupation:
                    m_JobButton.transform.GetComponent<Image>().sprite =
                        mainInterfaceAtlas.GetSprite("Button_MainInterface_Occupation");
                    // Workers who cannot work right now get a dialog with a resign option, which
                    // calls AskQuitJob, and a dismiss option.
                    if (LifePlayer.SelfPlayer.IsCanWork())
                    {
                        CustomHelper.AddOpenPanelButtonListener(m_JobButton, OnEmployedClick, m_Parent.GameObject, EnumSfxAudio.VfxPanelOpen, m_Parent.HidePlayerModel);
                    }
                    else
                    {
                        CustomHelper.AddBtnListenerWithAudio(m_JobButton, () =>
                        {
                            DialogFactory.Dialog(EnumDialogType.Common,EnumDialogStyle.None).SetTitle(Constant.LocStr.Proffesion).AddText(CoreMain.Loc.GS("[Profession.NotInJobPlace]"))
                                .AddOption("申请辞职",AskQuitJob).AddOption(Constant.LocStr.LetMeThink).Show();
                        }, EnumSfxAudio.VfxPanelOpen);
                    }
                    break;
                case EnumLifeStatus.Retired:
                    m_JobButton.transform.GetComponent<Image>().sprite =
                        mainInterfaceAtlas.GetSprite("Button_MainInterface_Unemployed");
                    CustomHelper.AddOpenPanelButtonListener(m_JobButton, ()=>
                    {
                        CustomHelper.LifeEventDispatcherRaiseEvent(Constant.UIMsg.RedPointStudyCareerPanel, false);
                        if (string.IsNullOrEmpty(LifePlayer.SelfPlayer.UniversityName))
                        {
                            UI.Open<TalentMarketPanel>();
                        }
                        else
                        {
                            UI.Open<TalentMarketChooseCompanyPanel>();
                        }
                    }, m_Parent.GameObject, EnumSfxAudio.VfxPanelOpen, m_Parent.HidePlayerModel);
                    break;
                case EnumLifeStatus.Prisoner:
                    m_JobButton.transform.GetComponent<Image>().sprite =
                        mainInterfaceAtlas.GetSprite("Button_MainInterface_Prison");
                    CustomHelper.AddOpenPanelButtonListener(m_JobButton, OnInPrisonClick, m_Parent.GameObject, EnumSfxAudio.VfxPanelOpen, m_Parent.HidePlayerModel);
                    break;
                case EnumLifeStatus.Dead:
                    break;
                default:
                    Debug.LogError($"请拓展枚举{LifePlayer.SelfPlayer.LifeStatus}");
                    break;
            }
        }

        private IEnumerator NextYearCool()
        {
            SetNextYearBntState(false);
            // After the one-second wait, the parent panel is told to refresh history. If the
            // parent has already set YearEndState to 3, the buttons come back now. Otherwise
            // YearEndState becomes 1 and the buttons stay disabled for something else to restore.
            yield return nextYearCoolTime;
            m_Parent.NeedRefreshHistory = true;
            if (m_Parent.YearEndState == 3)
            {
                SetNextYearBntState(true);
            }
            else
            {
                m_Parent.YearEndState = 1;
            }
        }


        private string GetIdentityDesc()
        {
            // The checks run in order, and the age check comes first. For example, a prisoner aged
            // 5 shows the childhood text, not the prisoner text.
            if (LifePlayer.SelfPlayer.Age.Value < 6)
            {
                return CoreMain.Loc.GS("[MainButtonsUIGroupLogic.childHood]");
            }

            if (LifePlayer.SelfPlayer.LifeStatus== EnumLifeStatus.Prisoner)
            {
                return "囚犯";
            }

            if (LifePlayer.SelfPlayer.LifeStatus== EnumLifeStatus.Retired)
            {
                return "退休";
            }

            if (LifePlayer.SelfPlayer.LifeStatus== EnumLifeStatus.Student)
            {
                return CoreMain.Loc.GS("[MainButtonsUIGroupLogic.student]");
            }

            if (LifePlayer.SelfPlayer.LifeStatus== EnumLifeStatus.NoJob)
            {
                return CoreMain.Loc.GS("[MainButtonsUIGroupLogic.noJobDesc]");
            }

            if (LifePlayer.SelfPlayer.LifeStatus==EnumLifeStatus.Occupation)
            {
                return LifePlayer.SelfPlayer.GetJobInfo();
            }
            
            // Child at age 6 or older, Dead, and any other status fall through to the student
            // text. For dead players, SetPlayerDeadState later overwrites the label.
            return CoreMain.Loc.GS("[MainButtonsUIGroupLogic.student]");
        }

        public void SetNextYearBntState(bool b)
        {
            // Only enabling stops the cooldown. Disabling leaves any running coroutine alone,
            // which lets NextYearCool call this with false without stopping itself.
            if (b && m_NextYearCoolCoroutine != null)
            {
                CustomHelper.MonoBridge.StopCoroutine(m_NextYearCoolCoroutine);
                m_NextYearCoolCoroutine = null;
            }
            // The next-year button uses interactable and shows a greyed state. The other four only
            // turn off their Button component, so they keep their look but ignore clicks.
            m_NextYearButton.interactable = b;
            m_ActivityButton.enabled = b;
            m_RelationshipButton.enabled = b;
            m_AssetButton.enabled = b;
            m_JobButton.enabled = b;
            // Prison rules run last and override the flags set above, whatever the value of b.
            RefreshInPrisonBtn(b);
        }

        public void SetPlayerDeadState(bool dead)
        {
            var isInPrison = LifePlayer.SelfPlayer.IsPrisoner();
            m_JobButton.interactable = !dead;
            // Asset and activity are also locked while the player is in prison. Job and
            // relationship depend only on death.
            m_AssetButton.interactable = !dead && !isInPrison;
            m_RelationshipButton.interactable = !dead;
            m_ActivityButton.interactable = !dead && !isInPrison;
            m_ActivityImage.sprite =
                mainInterfaceAtlas.GetSprite(dead
                    ? "Button_MainInterface_Tombstone"
                    : "Button_MainInterface_activity");
            m_NextYearIconImage.sprite =
                mainInterfaceAtlas.GetSprite(dead
                    ? "Button_MainInterface_NewLife"
                    : "Button_MainInterface_NextYear");
            m_ProffessionImage.sprite =
                mainInterfaceAtlas.GetSprite(dead
                    ? "Button_MainInterface_HadDead"
                    : "Img_MainInterface_OccupationBackground");
            if (dead)
            {
                m_ProffessionLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[ActivityPanelLogic.IsDeath]");
                m_Parent.HidePlayerModel();
                // The activity button is made usable again after death, because its click then
                // opens the tombstone view instead of activities.
                m_ActivityButton.interactable = true;
            }
        }

        public void NextYear()
        {
            var cmd = new CommandNextYear();
            // The year-advance command goes out through the message bus first. History records are
            // then flushed, and the repository flush is started without being awaited, so its
            // errors are not seen here.
            MessageBus.SendCommand(cmd);
            Life.CurrentLife.FlushHistoryRecords();
            Repository.Flush().Forget();
            App.Make<AudioManager>().Play(EnumSfxAudio.VfxNextYear);
        }

        private void ShowRedPoint(object sender, EventArgs eventArgs)
        {
            // The sender must be a boxed bool. Unlike the asset red-dot handler, there is no null
            // default, so a null sender throws.
            bool isShow = (bool)sender;
            m_RedPointRectTransform.gameObject.SetActive(isShow);
        }

        private void OnIGotoPrimarySchool(object sender,EventArgs eventArgs)
        {
            DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.None).SetTitle(Constant.LocStr.StudyCareer)
                .AddText(CoreMain.Loc.GS("[Study.EnterPrimarySchool]")).Show();
        }
        private void OnIGotoMiddleSchool(object sender,EventArgs eventArgs)
        {
            DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.None).SetTitle(Constant.LocStr.StudyCareer)
                .AddText(sender as string).Show();
        }

        private void OnEmployedClick()
        {
            CustomHelper.LifeEventDispatcherRaiseEvent(Constant.UIMsg.RedPointStudyCareerPanel, false);
            // The checks are ordered: star careers come first, then racers, and then the current
            // job's career type picks between the hidden-profession panel and the regular
            // profession panel.
            if (LifePlayer.SelfPlayer.IsStar())
            {
                UI.Open<StarCareerPanel>();
            }
            else if (LifePlayer.SelfPlayer.IsCarRacer())
            {
                UI.Open<RacingCareerPanel>();
            }
            else
            {
                LifePlayer.JobData jobData = LifePlayer.SelfPlayer.CareerPathData.CurrentJobData;
                if (jobData.CareerType == EnumCareerType.Academic || jobData.CareerType == EnumCareerType.Carrier)
                {
                    UI.Open<ProfessionHidenPanel>();
                } 
                else
                {
                    UI.Open<ProfessionPanel>();
                }
            }
        }

        private void AskQuitJob()
        {
            // Stars cannot resign this way; the method logs and returns with no dialog.
            if (LifePlayer.SelfPlayer.IsStar())
            {
                DebugDev.LogError("如果是独立工作室，就没有辞职的说法，需要补充设定！！");
                return;
            }

            string stateStr;
            // A successful resignation rebinds the job button, because the player's life status
            // has changed.
            if (LifePlayer.SelfPlayer.Resignation())
            {
                stateStr = CoreMain.Loc.GS("[ProfessionPanel.AskQuitSuccessDesc]");
                DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.None).SetTitle("工作")
                    .AddText(stateStr, false, true).Show();
                BindIdentityType();
            }
            else
            {
                stateStr = CoreMain.Loc.GS("[ProfessionPanel.AskQuitFailDesc]");
                DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.None).SetTitle("工作").AddText(stateStr, false, true)
                    .Show();
            }
        }

        public void OpenTombstoneByIdx(OpenMode openMode = OpenMode.TopSwitch)
        {
            // Indices 0 to 4 each pick a tombstone style. Any other value falls back to the same
            // panel as 0.
            switch (Life.CurrentLife.TombstonePanelIdx)
            {
                case 0:
                    UI.Open<TombstonePanel>(openMode);
                    break;
                case 1:
                    UI.Open<TombstoneArchivesPanel>(openMode);
                    break;
                case 2:
                    UI.Open<TombstoneCrystalBallPanel>(openMode);
                    break;
                case 3:
                    UI.Open<TombstoneProjectionHallPanel>(openMode);
                    break;
                case 4:
                    UI.Open<TombstoneTapePanel>(openMode);
                    break;
                default:
                    UI.Open<TombstonePanel>(openMode);
                    break;
            }
        }

        /// <summary>
        /// 监狱模式按钮呼叫
        /// </summary>
        private void InPrisonChangeBtnState(object userdata, EventArgs eventArgs)
        {
            // The userdata must be a boxed bool. False means in prison: activity and asset are
            // disabled and the prison suffix is added to the location. True restores both buttons
            // and the plain area name.
            bool stateBool = (bool)userdata;
            m_ActivityButton.interactable = stateBool;
            m_AssetButton.interactable = stateBool;
            if (!stateBool)
            {
                m_LocationLabelTextMeshProUGUI.text = LifePlayer.SelfPlayer.CurrentArea.FullAreaName + "监狱";
            }
            else
            {
                m_LocationLabelTextMeshProUGUI.text = LifePlayer.SelfPlayer.CurrentArea.FullAreaName;
            }
        }

        private void OnInPrisonClick()
        {
            UI.Open<PrisonCareerPanel>(OpenMode.TopSwitch);
        }

        private void RefreshInPrisonBtn(bool b)
        {
            // In prison, the activity and asset buttons stay enabled but not interactable, so they
            // show as greyed. Relationships stay fully usable, which matches the prison-call
            // handling in BindBtns.
            if (LifePlayer.SelfPlayer.IsPrisoner())
            {
                m_ActivityButton.enabled = true;
                m_ActivityButton.interactable = false; 
                m_AssetButton.enabled = true;
                m_AssetButton.interactable = false; 
                m_RelationshipButton.enabled = true;
                m_RelationshipButton.interactable = true;
            }
        }
        
    }
}
