/*
 * Shows the player's current job as a profession panel with up to two randomly rolled career
 * activities, lets the player start one, and marks it finished or failed when it ends. The rolled
 * set, the chosen slot and the result are kept in a LocalCareerThingData object, stored under a
 * per-career behavior key on the current life. Reopening the panel restores that state instead of
 * rolling again. OnOpen subscribes to activity events, and OnClose removes them. Question
 * activities open a shuffled multiple-choice dialog whose grading relies on locateList. After any
 * activity is clicked, a one-time ad-backed reroll button can be offered.
 */
using System;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeQuestion;
using DG.Tweening;
using Newtonsoft.Json;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using System.Collections.Generic;
using System.Linq;

namespace HotFixUIForm
{
   [UIPrefabName(Name = "ProfessionPanel")]
   public class ProfessionPanel : UIFormBase
   {
        /// <summary>
        /// Set by LoadCanDoCareerThings or LoadCareerThingByLocalData. Every show, status and event
        /// method reads it, so it must be loaded before any activity button or activity event is
        /// handled.
        /// </summary>
        private CareerDatabase careerDatabase;
        /// <summary>
        /// ChooseIndex is -1 until an activity button is clicked; after that it is the slot (0 or
        /// 1) into Things. Result holds the last recorded outcome.
        /// </summary>
        private LocalCareerThingData localCareerThingData;
        private IMessageBus messageBus;
        /// <summary>
        /// Filled by SetRandomSiblingIndex for the question dialog currently shown. Entry k is the
        /// original answer index now shown at display position k.
        /// </summary>
        private List<int> locateList;
        [SerializeField]
        private ProfessionPanelNS.BusinessCardUIGroup m_BusinessCardUIGroup;
        [SerializeField]
        private ProfessionPanelNS.InfoUIGroup m_InfoUIGroup;
        [SerializeField]
        private ProfessionPanelNS.BtnAreaUIGroup m_BtnAreaUIGroup;
        /// <summary>
        /// Container for the two-activity layout (slots Thing1 and Thing2). Only one of this and
        /// m_OneThingRectTransform is shown at a time.
        /// </summary>
        [SerializeField]
        private RectTransform m_TwoThingsRectTransform;
        [SerializeField]
        private Button m_Thing1Button;
        [SerializeField]
        private Image m_Thing1IconImage;
        [SerializeField]
        private Image m_Thing1FinishImage;
        [SerializeField]
        private Image m_Thing1FailImage;
        [SerializeField]
        private TextMeshProUGUI m_Thing1TitleTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Thing1NameTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Thing1PossibleImpactTextMeshProUGUI;
        [SerializeField]
        private Button m_Thing2Button;
        [SerializeField]
        private Image m_Thing2IconImage;
        [SerializeField]
        private Image m_Thing2FinishImage;
        [SerializeField]
        private Image m_Thing2FailImage;
        [SerializeField]
        private TextMeshProUGUI m_Thing2ThingTitleTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Thing2ThingNameTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Thing2PossibleImpactTextMeshProUGUI;
        /// <summary>
        /// Container for the single-activity layout, which uses the Thing3 widgets.
        /// </summary>
        [SerializeField]
        private RectTransform m_OneThingRectTransform;
        [SerializeField]
        private Button m_Thing3Button;
        [SerializeField]
        private Image m_Thing3IconImage;
        [SerializeField]
        private Image m_Thing3FinishImage;
        [SerializeField]
        private Image m_Thing3FailImage;
        [SerializeField]
        private TextMeshProUGUI m_Thing3TitleTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Thing3NameTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Thing3PossibleImpactTextMeshProUGUI;
        [SerializeField]
        private Button m_ReturnButton;
        /// <summary>
        /// Ad-backed reroll button. AdRefreshCareerThings shows it only until the reroll behavior
        /// has been triggered once.
        /// </summary>
        [SerializeField]
        private Button m_AdRfBtnButton;
        /// <summary>
        /// The key is built again on each access and includes the current career's GUID, so each
        /// career gets its own saved set, and a career change leads to a new roll.
        /// </summary>
        string NormalCareerThings => $"CareerCanDoThingsLoaded{SecondLife.Data.LifePlayer.SelfPlayer.CareerPathData.GetCareer()?.GUID}";//工作事件加载列表
        #region Init
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // careerDatabase and messageBus are resolved once per form instance and reused on
            // every open and close.
            careerDatabase = DatabaseSet.GetDatabase<CareerDatabase>();
            messageBus = App.Make<IMessageBus>();
            // Clearing first keeps repeated initialisation from stacking several close handlers on
            // the same button.
            m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () => //初始化返回键
            {
                CoreHotFix.UI.Close(this);
            }, GameObject);
        }
        /// <summary>
        /// 界面打开时
        /// </summary>
        /// <param name="userData"></param>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Handlers are registered before the refresh, so an activity event raised while the
            // panel is open reaches this form.
            messageBus.RegisterEventHandler<UIEventDoThingsMiniGame>(HandleUIDoThingsMiniGame);
            messageBus.RegisterEventHandler<UIEventDoThingsQuestion>(HandleUIDoThingsQuestion);
            messageBus.RegisterEventHandler<UIEventThingDone>(HandleThingDone);
            RefreshProfessionPanel();
            // OnOpen is async void, so the fade runs after the synchronous refresh and is not
            // awaited by the caller.
            await UIAnim.ShowFade(GameObject);
        }

        /// <summary>
        /// 界面关闭时
        /// </summary>
        /// <param name="userData"></param>
        public override void OnClose(object userData, Action closeComplete)
        {
            // Removes handlers by event type, undoing the three registrations from OnOpen so a
            // closed panel reacts to no activity events.
            messageBus.RemoveEventHandlers<UIEventDoThingsMiniGame>();
            messageBus.RemoveEventHandlers<UIEventDoThingsQuestion>();
            messageBus.RemoveEventHandlers<UIEventThingDone>();
            base.OnClose(userData, closeComplete);
        }
        #endregion
        #region 刷新
        /// <summary>
        /// Refreshes the header groups, then the activity area. HandleThingDone calls it again
        /// after an activity, before applying finish or fail marks.
        /// </summary>
        public void RefreshProfessionPanel()
        {
            RefreshInfo();
            LoadThings();
        }

        public void RefreshInfo()
        {
            m_BusinessCardUIGroup.RefreshBusinessCard();
            m_InfoUIGroup.RefreshInfo();
        }

        #endregion
        #region 加载工作活动

        private void LoadThings()
        {
            // An untriggered key means no set has been rolled for this career yet, so one is
            // rolled and saved now.
            if (!Life.CurrentLife.IsBehaviorTriggered(NormalCareerThings))
            {
                LoadCanDoCareerThings();
            }
            else
            {
                // If either container is already visible, the panel shows live state (for example
                // during a refresh after an activity), and reloading from storage is skipped so
                // that state is not overwritten.
                if (!m_OneThingRectTransform.gameObject.activeSelf && !m_TwoThingsRectTransform.gameObject.activeSelf)
                {   //界面上两个UI都没显示,意味着玩家刚进入工作界面,所以需要校验加载历史进度
                    LoadCareerThingByLocalData();
                }
            }
        }
        /// <summary>
        /// 加载可做的工作活动(首次加载)
        /// </summary>
        private void LoadCanDoCareerThings()
        {
            // Clears finish and fail marks and re-enables all buttons, so a reroll starts from a
            // clean look.
            ResetAllThingUi();
            List<CareerThing> things = DatabaseSet.GetRandomAvailableCareerThings(LifePlayer.SelfPlayer.CareerPathData.CurrentJobData.CareerId, LifePlayer.SelfPlayer.CareerPathData.CurrentJobData.JobId, LifePlayer.SelfPlayer.ImportantRate.Value);//拿工作活动
            if (things != null && things.Count > 0)
            {
                // Duplicate ids are removed, so two identical picks leave one entry and the
                // single-activity layout. ChooseIndex -1 marks the set as not yet chosen.
                localCareerThingData = new LocalCareerThingData()
                {
                    CareerGuid = LifePlayer.SelfPlayer.CareerPathData.CurrentJobData.CareerId,
                    Things = things.Select(o => o.Id).Distinct().ToList(),
                    ChooseIndex = -1,
                    Result = false
                };
                // Saved right after rolling, so closing and reopening restores this same set.
                ManualRecordLocalData();
                if (localCareerThingData.Things.Count == 1)
                {
                    ShowOneThing();
                }
                else if (localCareerThingData.Things.Count == 2)
                {
                    ShowTwoThing();
                }
                else
                {
                    // Counts above two are logged only. The data is still saved, and neither
                    // layout is filled.
                    Debug.LogError("最多两个工作活动，请检查");
                }
            }
            else
            {
                // An empty set is still saved so the key counts as triggered and no reroll happens
                // on reopen. With nothing to show, both containers are hidden.
                m_OneThingRectTransform.gameObject.SetActive(false);
                m_TwoThingsRectTransform.gameObject.SetActive(false);
                localCareerThingData = new LocalCareerThingData()
                {
                    CareerGuid = LifePlayer.SelfPlayer.CareerPathData.CurrentJobData.CareerId,
                    Things = new List<int>(),
                    ChooseIndex = -1,
                    Result = false
                };
                ManualRecordLocalData();
            }
        }


        /// <summary>
        /// Restores a saved set. Before a choice, it rebuilds the clickable layout. After a choice,
        /// it shows the matching container and its finish or fail mark, and fills the texts from
        /// storage.
        /// </summary>
        private void LoadCareerThingByLocalData()
        {
            ResetAllThingUi();
            // The cast assumes the stored user data is a LocalCareerThingData, as written by
            // ManualRecordLocalData.
            localCareerThingData = ((LocalCareerThingData)Life.CurrentLife.GetTriggerBehaviorUserData(NormalCareerThings));
            // With an empty saved set and no choice, nothing is shown, because both containers
            // were already inactive for this branch to run.
            if (localCareerThingData.ChooseIndex == -1)
            {   //还没选中工作活动,按照历史数据加载
                if (localCareerThingData.Things.Count > 0)
                {
                    if (localCareerThingData.Things.Count == 1)
                    {
                        ShowOneThing();
                    }
                    else if (localCareerThingData.Things.Count == 2)
                    {
                        ShowTwoThing();
                    }
                    else
                    {
                        Debug.LogError("最多两个工作活动，请检查");
                    }
                }
            }
            else
            {
                // On this path no click listeners are attached to the activity buttons.
                m_OneThingRectTransform.gameObject.SetActive(localCareerThingData.Things.Count == 1);
                m_TwoThingsRectTransform.gameObject.SetActive(localCareerThingData.Things.Count == 2);
                // isLocalData is true because the title and description texts have not been filled
                // on this path.
                SetCanDoThingStatus(localCareerThingData.Result, true);
            }
        }
        /// <summary>
        /// 重置所有工作活动的UI节点
        /// </summary>
        private void ResetAllThingUi()
        {
            // Each Thing UI is restored to its default: icon shown, both marks hidden, and buttons
            // enabled and interactable. SetCanDoThingStatus later narrows this per result.
            m_Thing1IconImage.gameObject.SetActive(true);
            m_Thing2IconImage.gameObject.SetActive(true);
            m_Thing3IconImage.gameObject.SetActive(true);
            m_Thing1FinishImage.gameObject.SetActive(false);
            m_Thing1FailImage.gameObject.SetActive(false);
            m_Thing2FinishImage.gameObject.SetActive(false);
            m_Thing2FailImage.gameObject.SetActive(false);
            m_Thing3FinishImage.gameObject.SetActive(false);
            m_Thing3FailImage.gameObject.SetActive(false);
            m_Thing1Button.enabled = true;
            m_Thing2Button.enabled = true;
            m_Thing3Button.enabled = true;
            m_Thing1Button.interactable = true;
            m_Thing2Button.interactable = true;
            m_Thing3Button.interactable = true;
        }
        /// <summary>
        /// 备份本地记录,工作活动结果
        /// </summary>
        /// <param name="result"></param>
        private void RecordThingResult(bool result)
        {
            localCareerThingData.Result = result;
            ManualRecordLocalData();
        }
        /// <summary>
        /// 手动记录本地数据
        /// </summary>
        private void ManualRecordLocalData()
        {
            // The first write creates the trigger with its user data, and later writes only
            // replace the data. That is why the key counts as triggered from the first roll on.
            if (Life.CurrentLife.GetBehaviorTriggerInfo(NormalCareerThings) == null)
            {
                Life.CurrentLife.TriggerBehavior(NormalCareerThings, localCareerThingData);
            }
            else
            {
                Life.CurrentLife.ChangeTriggerBehaviorData(NormalCareerThings, localCareerThingData);
            }
        }
        #endregion
        
        #region 事件处理
        /// <summary>
        /// Grades a picked option. Only original answer index 0 counts as correct. When the pick is
        /// wrong, the option is found at its shuffled display position and marked red with a wrong
        /// icon. The confirm button then reports 1 or 0 to the chosen activity.
        /// </summary>
        private void ShowQuestionResult(DialogObject dialogObj, int choooseIndex)
        {
            bool result = (choooseIndex == 0); //正确答案是0
            // Example: locateList [1,2,0,3] and a pick of original answer 2 give display position
            // 1, so the second visible option is marked.
            int locateValue = locateList.FindIndex(item => item == choooseIndex);
            if (!result)
            {  //选择题不正确的显示
                SpriteAtlas atlas = DatabaseSet.GetAsset<SpriteAtlas>("Dialog");
                Transform targetOptions = dialogObj.OptionContainer.GetChild(locateValue);
                targetOptions.GetComponent<Image>().sprite = atlas.GetSprite("Test_Options3");
                targetOptions.Find("IndexIcon/IndexLabel").GetComponent<TextMeshProUGUI>().color = Constant.Color.QuestionResultRed;
                targetOptions.Find("Label").GetComponent<TextMeshProUGUI>().color = Constant.Color.QuestionResultRed;
                Image result_Image = targetOptions.Find("Result").GetComponent<Image>();
                result_Image.sprite = atlas.GetSprite("Test_Wrong");
                result_Image.SetNativeSize();
                result_Image.DOFade(1.0f,0.3f);
            }
            // The result is reported only when the player confirms, not at the moment the option
            // is picked.
            dialogObj.SetQuestionResultConfirmButtonStatus(true, () =>
            {
                // Indexes Things with ChooseIndex, which the activity button click set before the
                // question opened.
                localCareerThingData.Things[localCareerThingData.ChooseIndex].GetSpecificCareerThing(localCareerThingData.CareerGuid).HandleResult(result ? 1 : 0);
            });
        }

        /// <summary>
        /// Marks the correct option green with a right icon. It runs after every pick, so the right
        /// answer is shown even when the player picked wrong. The null check covers a missing
        /// target.
        /// </summary>
        private void RightAnserChangeColor(Transform target)
        {
            if (target)
            {
                SpriteAtlas atlas = DatabaseSet.GetAsset<SpriteAtlas>("Dialog");
                target.GetComponent<Image>().sprite = atlas.GetSprite("Test_Options1");
                target.Find("IndexIcon/IndexLabel").GetComponent<TextMeshProUGUI>().color = Constant.Color.QuestionResultGreen;
                target.Find("Label").GetComponent<TextMeshProUGUI>().color = Constant.Color.QuestionResultGreen;
                Image result_Image = target.Find("Result").GetComponent<Image>();
                result_Image.sprite = atlas.GetSprite("Test_Right");
                result_Image.SetNativeSize();
                result_Image.DOFade(1.0f,0.3f);
            }
        }

        /// 随机设置答案的选项的兄弟节点
        /// <param name="brotherCount"></param>内部答案个数
        /// <param name="target"></param>rightOption选项节点
        /// <returns></returns>位置信息
        private List<int> SetRandomSiblingIndex(int brotherCount, Transform target)
        { //用于存储正确答案的位置
            List<int> originSecencd = new List<int>();
            for (int i = 0; i < brotherCount; i++)
            {
                originSecencd.Add(i);
            }
            // The chosen index is where the correct option lands. Its bounds follow
            // IFixedRandom.Range, which is called with brotherCount - 1 as the upper argument.
            int chooseindex = App.Make<IFixedRandom>().Range(0, brotherCount - 1);
            target.SetSiblingIndex(chooseindex);
            UnityEngine.Debug.Log($"第{chooseindex + 1}个是正确答案");
            // Mirrors the sibling move on the index list. Example with brotherCount 4 and
            // chooseindex 2: [0,1,2,3] becomes [1,2,3], then [1,2,0,3], which matches children
            // A1,A2,A0,A3 after A0 moves to index 2.
            var firstvalue = originSecencd[0];
            originSecencd.RemoveAt(0);
            originSecencd.Insert(chooseindex, firstvalue);
            return originSecencd;
        }

        /// <summary>
        /// Fills the single-activity slot (Thing3) from Things[0]. The click handler records slot
        /// 0, starts the activity, then offers the ad reroll.
        /// </summary>
        private void ShowOneThing()
        {
            m_TwoThingsRectTransform.gameObject.SetActive(false);
            m_OneThingRectTransform.gameObject.SetActive(true);
            // The CareerThing is looked up once and captured by the click lambda, so the handler
            // uses this entry even if the data is later rerolled.
            CareerThing thing = localCareerThingData.Things[0].GetSpecificCareerThing(localCareerThingData.CareerGuid);
            m_Thing3TitleTextMeshProUGUI.text = thing.Name;
            m_Thing3NameTextMeshProUGUI.text = thing.Thing;
            m_Thing3PossibleImpactTextMeshProUGUI.text = thing.PossibleImpact;
            // Old listeners are cleared first, because this runs again on every reroll or reload
            // and would otherwise start stale activities.
            m_Thing3Button.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_Thing3Button, () =>
            {
                Debug.Log("执行" + thing.Name);
                // ChooseIndex must be set before HandleThing, because the resulting activity
                // events index Things with it.
                localCareerThingData.ChooseIndex = 0;
                thing.HandleThing();
                AdRefreshCareerThings();
            });
        }

        /// <summary>
        /// Same pattern as ShowOneThing for two slots. Thing1 maps to index 0 and Thing2 to index
        /// 1, and each click stores its own index before starting.
        /// </summary>
        private void ShowTwoThing()
        {
            m_TwoThingsRectTransform.gameObject.SetActive(true);
            m_OneThingRectTransform.gameObject.SetActive(false);
            CareerThing first = localCareerThingData.Things[0].GetSpecificCareerThing(localCareerThingData.CareerGuid);
            CareerThing second = localCareerThingData.Things[1].GetSpecificCareerThing(localCareerThingData.CareerGuid);
            m_Thing1TitleTextMeshProUGUI.text = first.Name;
            m_Thing1NameTextMeshProUGUI.text = first.Thing;
            m_Thing1PossibleImpactTextMeshProUGUI.text = first.PossibleImpact;
            m_Thing1Button.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_Thing1Button, () =>
            {
                Debug.Log("执行" + first.Name);
                localCareerThingData.ChooseIndex = 0;
                first.HandleThing();
                AdRefreshCareerThings();
            });
            m_Thing2ThingTitleTextMeshProUGUI.text = second.Name;
            m_Thing2ThingNameTextMeshProUGUI.text = second.Thing;
            m_Thing2PossibleImpactTextMeshProUGUI.text = second.PossibleImpact;
            m_Thing2Button.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_Thing2Button, () =>
            {
                Debug.Log("执行" + second.Name);
                localCareerThingData.ChooseIndex = 1;
                second.HandleThing();
                AdRefreshCareerThings();
            });
        }
        /// <summary>
        /// 设置工作活动按钮的状态
        /// </summary>
        /// <param name="result"></param>
        /// <param name="isLocalData"></param>
        private void SetCanDoThingStatus(bool result, bool isLocalData = false)
        {
            // Only the Thing3 mark for the current result is turned on, and the button is disabled
            // whether the activity succeeded or failed.
            if (localCareerThingData.Things.Count == 1)
            {
                m_Thing3Button.enabled = false;
                m_Thing3IconImage.gameObject.SetActive(true);
                m_Thing3FinishImage.gameObject.SetActive(result);
                m_Thing3FailImage.gameObject.SetActive(!result);
                if (isLocalData)
                {
                    CareerThing thing = localCareerThingData.Things[0].GetSpecificCareerThing(localCareerThingData.CareerGuid);
                    m_Thing3TitleTextMeshProUGUI.text = thing.Name;
                    m_Thing3NameTextMeshProUGUI.text = thing.Thing;
                    m_Thing3PossibleImpactTextMeshProUGUI.text = thing.PossibleImpact;
                }
            }
            else if (localCareerThingData.Things.Count == 2)
            {
                // Only the chosen slot gets a mark. Example with result true and ChooseIndex 1:
                // Thing2 is disabled with its finish mark, while Thing1 stays enabled with no
                // mark.
                m_Thing1Button.enabled = !(result && localCareerThingData.ChooseIndex == 0);
                m_Thing1Button.interactable = !m_Thing1Button.enabled;
                m_Thing2Button.enabled = !(result && localCareerThingData.ChooseIndex == 1);
                m_Thing2Button.interactable = !m_Thing2Button.enabled;
                m_Thing1IconImage.gameObject.SetActive(true);
                m_Thing2IconImage.gameObject.SetActive(true);
                m_Thing1FinishImage.gameObject.SetActive(result && localCareerThingData.ChooseIndex == 0);
                m_Thing1FailImage.gameObject.SetActive(!result && localCareerThingData.ChooseIndex == 0);
                m_Thing2FinishImage.gameObject.SetActive(result && localCareerThingData.ChooseIndex == 1);
                m_Thing2FailImage.gameObject.SetActive(!result && localCareerThingData.ChooseIndex == 1);
                // With isLocalData the texts are refilled, because the load path does not call
                // ShowTwoThing.
                if (isLocalData)
                {
                    CareerThing first = localCareerThingData.Things[0].GetSpecificCareerThing(localCareerThingData.CareerGuid);
                    CareerThing second = localCareerThingData.Things[1].GetSpecificCareerThing(localCareerThingData.CareerGuid);
                    m_Thing1TitleTextMeshProUGUI.text = first.Name;
                    m_Thing1NameTextMeshProUGUI.text = first.Thing;
                    m_Thing1PossibleImpactTextMeshProUGUI.text = first.PossibleImpact;
                    m_Thing2ThingTitleTextMeshProUGUI.text = second.Name;
                    m_Thing2ThingNameTextMeshProUGUI.text = second.Thing;
                    m_Thing2PossibleImpactTextMeshProUGUI.text = second.PossibleImpact;
                }
            }
            else
            {
                // Any count other than 1 or 2 reaches this throw, including an empty saved set.
                throw new Exception("不可能出现的情况");
            }
        }


        /// <summary>
        /// Mini-game activities only show a closable notice dialog here. HandleThingDone also skips
        /// UI updates for the MiniGame type.
        /// </summary>
        private void HandleUIDoThingsMiniGame(UIEventDoThingsMiniGame e)
        {
            Debug.Log("开始小游戏:" + e.MiniGameConfig.Description);
            DialogFactory.Dialog(EnumDialogType.Closable, EnumDialogStyle.Normal, EnumActivitiesType.Common, EnumAnimType.Normal, 0, null)
               .SetTitle(e.MiniGameConfig.Name)
               .AddText(CoreMain.Loc.GS("[StudyCareerPanelLogic.miniGameNotNow]"))
               .Show(EnumDialogPriorityType.Highest, sfxAudio: EnumSfxAudio.Confirm);
        }

        /// <summary>
        /// Builds a question dialog with one option per answer. It then moves the correct first
        /// option to a random place, relabels the options in display order and adds a confirm
        /// button that stays disabled until an answer is picked.
        /// </summary>
        private void HandleUIDoThingsQuestion(UIEventDoThingsQuestion e)
        {
            Debug.Log("开始答题");
            Question question = e.QuestionConfig;
            DialogObject dialogObj = DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Question, EnumActivitiesType.Common, EnumAnimType.Normal, 0, null)
               .SetTitle(CustomHelper.GetSubjectChineseStr(question.Subject))
               .AddText(question.Content);
            // Declared before the loop so the option lambdas capture the variable and see the
            // value assigned after the options exist.
            Transform rightOption = null;
            for (int i = 0; i < question.Answer.Count; i++)
            {
                // A per-iteration copy is needed because a C# for loop shares one loop variable,
                // and every lambda would otherwise see the final count.
                int tempChoose = i;
                dialogObj.AddAnswerOption(CustomHelper.GetEnlishStrByIndex(i), question.Answer[i], EnumEventType.Empty, () =>
                {
                    ShowQuestionResult(dialogObj, tempChoose);
                    RightAnserChangeColor(rightOption);
                });
            }
            // Read before the shuffle, so this is the first option built, from Answer[0], which
            // ShowQuestionResult treats as correct.
            rightOption = dialogObj.OptionContainer.GetChild(0); //拿到第一个答案
            locateList = SetRandomSiblingIndex(question.Answer.Count, rightOption);  //随机设置正确答案
            // Labels are rewritten after the shuffle so the letters follow the new visual order
            // rather than the original answer order.
            for (int i = 0; i < question.Answer.Count; i++)
            {
                dialogObj.OptionContainer.GetChild(i).Find("IndexIcon/IndexLabel").GetComponent<TextMeshProUGUI>().text = CustomHelper.GetEnlishStrByIndex(i);
            }
            dialogObj.AddQuestionResultConfirmOption()
                .SetQuestionResultConfirmButtonStatus(false)
            .Show(EnumDialogPriorityType.Highest, sfxAudio: EnumSfxAudio.Confirm);
        }
        /// <summary>
        /// Ends an activity. Question types refresh and mark the slot at once, because the player
        /// has already seen the graded dialog. Other non-mini-game types first show a success or
        /// failure dialog and mark the slot on OK. The result is recorded in every case.
        /// </summary>
        private void HandleThingDone(UIEventThingDone e)
        {
            Debug.Log("工作活动结束刷新UI");
            Debug.Log($"是否成功:{e.Success}");
            // Uses ChooseIndex from the click that started the activity, so the data must not have
            // been rerolled in between.
            CareerThing thing = localCareerThingData.Things[localCareerThingData.ChooseIndex].GetSpecificCareerThing(localCareerThingData.CareerGuid);
            if (thing.ThingType != EnumThingType.MiniGame)
            {
                if (thing.ThingType == EnumThingType.Question)
                {
                    // The refresh does not reload from storage here, because a container is
                    // already visible. It keeps the current texts before the marks are applied.
                    RefreshProfessionPanel();
                    SetCanDoThingStatus(e.Success);
                }
                else
                {
                    string successOrFailFormat = e.Success ? CoreMain.Loc.GS("[StudyCareerPanelLogic.thingDoneSuccessFormat]") : CoreMain.Loc.GS("[StudyCareerPanelLogic.thingDoneFailFormat]");
                    DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Normal, EnumActivitiesType.Common, EnumAnimType.Normal, 0, null)
                       .SetTitle(thing.Name)
                       .AddText(string.Format(successOrFailFormat, thing.Name, thing.Thing))
                       .AddOption(Constant.LocStr.OK, () =>
                       {
                           RefreshProfessionPanel();
                           SetCanDoThingStatus(e.Success);
                       })
                       .Show(EnumDialogPriorityType.Highest, sfxAudio: EnumSfxAudio.Confirm);
                }
            }
            // This runs immediately, before the OK dialog above is dismissed, so the saved result
            // is already set even if the panel closes first.
            RecordThingResult(e.Success);
        }
        #region Ad刷新
/// <summary>
/// ad刷新工作活动
/// </summary>
        private void AdRefreshCareerThings()
        {
            if (!Life.CurrentLife.IsBehaviorTriggered("AdRefreshLoadCanDoCareerThings"))
            {
                m_AdRfBtnButton.gameObject.SetActive(true);
                // The listener is added without clearing earlier ones first.
                CustomHelper.AddListenerWithAudio(m_AdRfBtnButton, () =>
                {
                    DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Normal, EnumActivitiesType.Common, EnumAnimType.Normal, 0, null)
                        .SetTitle("工作")
                        .AddText("是否刷新项目？")
                        .AddAdOption(Constant.LocStr.OK, "刷新项目",() =>
                        {
                            // Rerolls and overwrites the saved set with a fresh one whose
                            // ChooseIndex is -1. The one-time behavior is then triggered and the
                            // button hidden.
                            LoadCanDoCareerThings();
                            Life.CurrentLife.TriggerBehavior("AdRefreshLoadCanDoCareerThings");
                            m_AdRfBtnButton.gameObject.SetActive(false);
                        })
                        .AddOption(Constant.LocStr.Cancel, null)
                        .Show(EnumDialogPriorityType.Highest, sfxAudio: EnumSfxAudio.Confirm);
                });
            }
            else
            {
                m_AdRfBtnButton.gameObject.SetActive(false); 
            }
        }
        #endregion

        #endregion

        #region UI绑定
        /// <summary>
        /// Binds every widget by hierarchy path. Transform.Find returns null for a path missing
        /// from the prefab, and the following GetComponent call then throws, so the paths must
        /// match the prefab.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            // Each sub-group is created, bound to its child object and given this form as parent,
            // before the lifecycle forwarders below use it.
            m_BusinessCardUIGroup = Activator.CreateInstance<ProfessionPanelNS.BusinessCardUIGroup>();
            m_BusinessCardUIGroup.BindGameObject(Transform.Find("BusinessCard").gameObject);
            m_BusinessCardUIGroup.BindParent(this);
            m_InfoUIGroup = Activator.CreateInstance<ProfessionPanelNS.InfoUIGroup>();
            m_InfoUIGroup.BindGameObject(Transform.Find("Info").gameObject);
            m_InfoUIGroup.BindParent(this);
            m_BtnAreaUIGroup = Activator.CreateInstance<ProfessionPanelNS.BtnAreaUIGroup>();
            m_BtnAreaUIGroup.BindGameObject(Transform.Find("BtnArea").gameObject);
            m_BtnAreaUIGroup.BindParent(this);
            m_TwoThingsRectTransform = Transform.Find("Desk/TwoThings").GetComponent<RectTransform>();
            m_Thing1Button = Transform.Find("Desk/TwoThings/Thing1").GetComponent<Button>();
            m_Thing1IconImage = Transform.Find("Desk/TwoThings/Thing1/Thing1Icon").GetComponent<Image>();
            m_Thing1FinishImage = Transform.Find("Desk/TwoThings/Thing1/Thing1Finish").GetComponent<Image>();
            m_Thing1FailImage = Transform.Find("Desk/TwoThings/Thing1/Thing1Fail").GetComponent<Image>();
            m_Thing1TitleTextMeshProUGUI = Transform.Find("Desk/TwoThings/Thing1/Thing1Title").GetComponent<TextMeshProUGUI>();
            m_Thing1NameTextMeshProUGUI = Transform.Find("Desk/TwoThings/Thing1/Thing1Name").GetComponent<TextMeshProUGUI>();
            m_Thing1PossibleImpactTextMeshProUGUI = Transform.Find("Desk/TwoThings/Thing1/Thing1PossibleImpact").GetComponent<TextMeshProUGUI>();
            m_Thing2Button = Transform.Find("Desk/TwoThings/Thing2").GetComponent<Button>();
            m_Thing2IconImage = Transform.Find("Desk/TwoThings/Thing2/Thing2Icon").GetComponent<Image>();
            m_Thing2FinishImage = Transform.Find("Desk/TwoThings/Thing2/Thing2Finish").GetComponent<Image>();
            m_Thing2FailImage = Transform.Find("Desk/TwoThings/Thing2/Thing2Fail").GetComponent<Image>();
            m_Thing2ThingTitleTextMeshProUGUI = Transform.Find("Desk/TwoThings/Thing2/Thing2ThingTitle").GetComponent<TextMeshProUGUI>();
            m_Thing2ThingNameTextMeshProUGUI = Transform.Find("Desk/TwoThings/Thing2/Thing2ThingName").GetComponent<TextMeshProUGUI>();
            m_Thing2PossibleImpactTextMeshProUGUI = Transform.Find("Desk/TwoThings/Thing2/Thing2PossibleImpact").GetComponent<TextMeshProUGUI>();
            m_OneThingRectTransform = Transform.Find("Desk/OneThing").GetComponent<RectTransform>();
            m_Thing3Button = Transform.Find("Desk/OneThing/Thing3").GetComponent<Button>();
            m_Thing3IconImage = Transform.Find("Desk/OneThing/Thing3/Thing3Icon").GetComponent<Image>();
            m_Thing3FinishImage = Transform.Find("Desk/OneThing/Thing3/Thing3Finish").GetComponent<Image>();
            m_Thing3FailImage = Transform.Find("Desk/OneThing/Thing3/Thing3Fail").GetComponent<Image>();
            m_Thing3TitleTextMeshProUGUI = Transform.Find("Desk/OneThing/Thing3/Thing3Title").GetComponent<TextMeshProUGUI>();
            m_Thing3NameTextMeshProUGUI = Transform.Find("Desk/OneThing/Thing3/Thing3Name").GetComponent<TextMeshProUGUI>();
            m_Thing3PossibleImpactTextMeshProUGUI = Transform.Find("Desk/OneThing/Thing3/Thing3PossibleImpact").GetComponent<TextMeshProUGUI>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
            m_AdRfBtnButton = Transform.Find("AdRfBtn").GetComponent<Button>();
        }

        /// <summary>
        /// Forwards form initialisation to the three sub-groups, after the base class has run its
        /// own.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            m_BusinessCardUIGroup.OnInit(userData);
            m_InfoUIGroup.OnInit(userData);
            m_BtnAreaUIGroup.OnInit(userData);
        }

        /// <summary>
        /// Forwards the per-frame update to the sub-groups in a fixed order: business card, info,
        /// then button area.
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            m_BusinessCardUIGroup.OnUpdate();
            m_InfoUIGroup.OnUpdate();
            m_BtnAreaUIGroup.OnUpdate();
        }

        /// <summary>
        /// Forwards the form-open notification, passing the same userData the form received.
        /// </summary>
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            m_BusinessCardUIGroup.OnFormOpen(userData);
            m_InfoUIGroup.OnFormOpen(userData);
            m_BtnAreaUIGroup.OnFormOpen(userData);
        }

        /// <summary>
        /// Releases the sub-groups after the base class disposal. They must not be used again
        /// without InstallField running first.
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_BusinessCardUIGroup.Release();
            m_InfoUIGroup.Release();
            m_BtnAreaUIGroup.Release();
        }
        #endregion
    }
}
