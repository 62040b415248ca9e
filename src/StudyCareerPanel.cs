/*
 * Drives the school-year study panel: it refreshes the student card, the grade board and the
 * rewards, and offers one or two study things, which are drawn whenever the
 * "StudyCanDoThingsLoaded" marker is absent. The drawn ids, the chosen index and the result live
 * in a LocalStudyThingData stored as user data on that Life behavior marker, so reopening the
 * panel rebuilds the books from it instead of drawing again. OnOpen registers message-bus handlers
 * for minigame, question and thing-done events, and OnClose removes them. Questions appear as a
 * shuffled dialog whose correct answer is answer 0, and the outcome goes back to the chosen
 * StudyThing. A rewarded-ad button can clear the stored draw and deal a fresh set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using HotFixUIForm.StudyCareerPanelNS;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeCustomTip;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeQuestion;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using Component = UnityEngine.Component;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace HotFixUIForm
{

    public class StudyCareerPanel : UIFormBase
    {

        /// <summary>
        /// Maps each on-screen option position to the original answer index shown there.
        /// SetRandomSiblingIndex builds it, and ShowQuestionResult uses it to find the option that
        /// was clicked.
        /// </summary>
        List<int> locateList;
        List<LifeReward> rewardThisYear;

        private IMessageBus messageBus;

        /// <summary>
        /// State of this round: the drawn StudyThing ids (at most two are shown), ChooseIndex (-1
        /// until a book is clicked, then 0 or 1) and Result. ManualRecordLocalData writes it to the
        /// StudyCanDoThingsLoaded marker, and LoadBooksByLocalData reads it back.
        /// </summary>
        private LocalStudyThingData localStudyThingData;

        public UniversityDatabase universityDatabase;

        /// <summary>
        /// Atlas holding the book background sprites that ArtStudentChangeBookIcon swaps onto book
        /// 2.
        /// </summary>
        SpriteAtlas generalAtlas;

        [SerializeField]
        private StudentCardUIGroup m_StudentCardUIGroup;
        [SerializeField]
        private GradesBlackbordUIGroup m_GradesBlackbordUIGroup;
        [SerializeField]
        private BtnAreaUIGroup m_BtnAreaUIGroup;
        [SerializeField]
        private ClassActivityWindowUIGroup m_ClassActivityWindowUIGroup;
        [SerializeField]
        private UniversityActivityWindowUIGroup m_UniversityActivityWindowUIGroup;
        [SerializeField]
        private RectTransform m_TwoBooksRectTransform;
        [SerializeField]
        private Button m_Book1Button;
        [SerializeField]
        private Image m_Book1IconImage;
        [SerializeField]
        private Image m_Book1FinishImage;
        [SerializeField]
        private Image m_Book1FailImage;
        [SerializeField]
        private TextMeshProUGUI m_Book1ThingTitleTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Book1ThingNameTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Book1PossibleImpactTextMeshProUGUI;
        [SerializeField]
        private Button m_Book2Button;
        [SerializeField]
        private Image m_Book2IconImage;
        [SerializeField]
        private Image m_Book2FinishImage;
        [SerializeField]
        private Image m_Book2FailImage;
        [SerializeField]
        private TextMeshProUGUI m_Book2ThingTitleTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Book2ThingNameTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Book2PossibleImpactTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_OneBookRectTransform;
        [SerializeField]
        private Button m_Book3Button;
        [SerializeField]
        private Image m_Book3IconImage;
        [SerializeField]
        private Image m_Book3FinishImage;
        [SerializeField]
        private Image m_Book3FailImage;
        [SerializeField]
        private TextMeshProUGUI m_Book3ThingTitleTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Book3ThingNameTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Book3PossibleImpactTextMeshProUGUI;
        [SerializeField]
        private Button m_ReturnButton;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            rewardThisYear = new List<LifeReward>();

            universityDatabase = DatabaseSet.GetDatabase<UniversityDatabase>();

            messageBus = App.Make<IMessageBus>();

            generalAtlas = DatabaseSet.GetAsset<SpriteAtlas>("GeneralAtlas");

            // Existing listeners are cleared first so that the return handler, which closes this
            // form, is the only one.
            m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () =>
            {
                CoreHotFix.UI.Close(this);
            }, GameObject);

            // OnAdBtn adds its listener without clearing old ones, so it is wired once here in
            // OnInit rather than on every open.
            OnAdBtn();
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Paired with RemoveGradeCB in OnClose so grade callbacks are only active while the
            // panel is open.
            m_GradesBlackbordUIGroup.RegisterGradeCB();

            // These handlers are removed in OnClose, so thing events are only handled while this
            // panel is open.
            messageBus.RegisterEventHandler<UIEventDoThingsMiniGame>(HandleUIDoThingsMiniGame);
            messageBus.RegisterEventHandler<UIEventDoThingsQuestion>(HandleUIDoThingsQuestion);
            messageBus.RegisterEventHandler<UIEventThingDone>(HandleThingDone);

            // With four schools in the history, the activity button gets the university-activity
            // label; otherwise it keeps its existing text.
            if (LifePlayer.SelfPlayer.SchoolHistory.Count == 4)
            {
                m_BtnAreaUIGroup.m_ClassActivityLabelTextMeshProUGUI.text= "大学活动";
            }

            // Book 2 artwork is chosen before the refresh builds the books, so an art thing shows
            // on the art card.
            ArtStudentChangeBookIcon();
            // Restores the ad button's visibility from the ShowItemLookAd marker, which SetAdBtn
            // sets after a book is chosen.
            m_OneBookRectTransform.parent.Find("AdBtn").gameObject.SetActive(Life.CurrentLife.IsBehaviorTriggered("YearGetArtClasssShowItemLookAd"));

            // The refresh task is handed to the fade-in and awaited, so the books and rewards load
            // as the panel appears.
            await UIAnim.ShowFade(GameObject, RefreshStudyCareerPanel());
        }
        public override void OnClose(object userData, Action closeComplete)
        {
            m_GradesBlackbordUIGroup.RemoveGradeCB();

            messageBus.RemoveEventHandlers<UIEventDoThingsMiniGame>();
            messageBus.RemoveEventHandlers<UIEventDoThingsQuestion>();
            messageBus.RemoveEventHandlers<UIEventThingDone>();

            // The student card group is closed with null user data before the base form close
            // runs.
            m_StudentCardUIGroup.OnClose(null);

            base.OnClose(userData, closeComplete);
        }

        private void HandleUIDoThingsMiniGame(UIEventDoThingsMiniGame e)
        {
            // This handler only shows a question dialog titled with the minigame name and a
            // localized message; no game is started here.
            Debug.Log($"开始小游戏:{e.MiniGameConfig.Description}");

            DialogFactory.Dialog(EnumDialogType.Question)
                .SetTitle(e.MiniGameConfig.Name)
                .AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[StudyCareerPanelLogic.miniGameNotNow]"))
                .Show();
        }

        private void HandleUIDoThingsQuestion(UIEventDoThingsQuestion e)
        {
            Debug.Log($"开始答题");

            Question question = e.QuestionConfig;

            DebugDev.LogError($"{question.Subject}");
            DebugDev.LogError(question.Content ?? "");

            // Options are added in the config's answer order, so child 0 of OptionContainer is
            // answer 0, which ShowQuestionResult treats as the correct one.
            var dialogObj = DialogFactory.Dialog(EnumDialogType.Event, EnumDialogStyle.Center)
                                         .SetTitle(CustomHelper.GetSubjectChineseStr(question.Subject))
                                         .AddText(question.Content);

            Transform rightOption = null;

            for (int i = 0; i < question.Answer.Count; i++)
            {
                // tempChoose copies i so that each callback keeps its own answer index rather than
                // the loop's final value.
                var tempChoose = i;
                dialogObj.AddAnswerOption(CustomHelper.GetEnlishStrByIndex(i), question.Answer[i], EnumEventType.NORMAL, () =>
                {
                    // A click marks a wrong pick in red and arms the confirm button, then always
                    // highlights the correct option in green.
                    ShowQuestionResult(dialogObj, tempChoose);
                    RightAnserChangeColor(rightOption);
                });

            }

            // rightOption is assigned after the callbacks are built. They only read it when
            // clicked, and by then it holds the correct option's transform.
            rightOption = dialogObj.OptionContainer.GetChild(0);

            // Moves the correct option to a random position and records the new order. For
            // example, four answers with random 2 give locateList [1,2,0,3].
            locateList = SetRandomSiblingIndex(question.Answer.Count, rightOption);

            // Letters are rewritten by display position after the shuffle, so the labels read in
            // order from the top while each callback still carries its original answer index.
            for (int i = 0; i < question.Answer.Count; i++)
            {
                dialogObj.OptionContainer.GetChild(i).Find("IndexIcon/IndexLabel").GetComponent<TextMeshProUGUI>().text = CustomHelper.GetEnlishStrByIndex(i);
            }

            // The confirm button starts disabled. ShowQuestionResult enables it and attaches the
            // result hand-off.
            dialogObj.AddQuestionResultConfirmOption().SetQuestionResultConfirmButtonStatus(false).Show();
        }

        private void HandleThingDone(UIEventThingDone e)
        {
            Debug.Log($"学习活动结束刷新UI");

            Debug.Log($"是否成功:{e.Success}");

            // Resolves the chosen thing the same way ShowTwoBook did: slot 1 comes from the yearly
            // art item when YearGetArtClasssItem is set, otherwise from the database by id.
            StudyThing studyThing = universityDatabase.GetStudyThingById(localStudyThingData.Things[localStudyThingData.ChooseIndex]);
            if (Life.CurrentLife.IsBehaviorTriggered("YearGetArtClasssItem") && localStudyThingData.ChooseIndex == 1)
            {
                studyThing = Life.CurrentLife.GetYearsArtClasssItem(LifePlayer.SelfPlayer.ArtType, localStudyThingData.Things[localStudyThingData.ChooseIndex]);
            }

            // FORM2 things get no dialog and no UI refresh here; only the result is recorded
            // below.
            if (studyThing.ThingType != EnumThingType.FORM2)
            {
                // Minigame things refresh at once. Other things first show a success or failure
                // dialog and refresh when it is confirmed.
                if (studyThing.ThingType == EnumThingType.MINIGAME)
                {
                    // A book container is already active, so the refresh does not reload the
                    // books, and the finish/fail state set next is kept.
                    RefreshStudyCareerPanel().Forget();
                    SetCanDoThingStatus(e.Success);
                }
                else
                {
                    string content = e.Success ? string.Format(CoreMain.Loc.GS("[StudyCareerPanelLogic.thingDoneSuccessFormat]"), studyThing.Name, studyThing.Thing) : string.Format(CoreMain.Loc.GS("[StudyCareerPanelLogic.thingDoneFailFormat]"), studyThing.Name, studyThing.Thing);
                    DialogFactory.Dialog(EnumDialogType.Event)
                                       .SetTitle(studyThing.Name)
                                       .AddText(content)
                                       .AddOption(Constant.LocStr.OK, () =>
                                       {
                                           RefreshStudyCareerPanel().Forget();
                                           SetCanDoThingStatus(e.Success);
                                       })
                                       .Show();
                }
            }

            // Runs for every thing type and before any dialog is confirmed, so the result is
            // stored even if OK is never pressed.
            RecordThingResult(e.Success);
        }

        async UniTask RefreshStudyCareerPanel()
        {
            // The student card is awaited first; the grades, the rewards and then the books follow
            // in this order.
            await m_StudentCardUIGroup.RefreshStudentCard();

            m_GradesBlackbordUIGroup.RefeshGrades();

            ShowStudyReward();

            // Without the marker, a new set is drawn. With it, the books are rebuilt from stored
            // data only when both containers are hidden, so a desk that is already shown or
            // finished is left as it is.
            if (!Life.CurrentLife.IsBehaviorTriggered("StudyCanDoThingsLoaded"))
            {
                LoadCanDoThings();
            }
            else
            {
                if (!m_OneBookRectTransform.gameObject.activeSelf && !m_TwoBooksRectTransform.gameObject.activeSelf)
                {
                    LoadBooksByLocalData();
                }
            }

        }

        /// <summary>
        /// 加载两本书学习活动
        /// </summary>
        private void LoadCanDoThings()
        {
            // Clears the finish, fail and mask state left from a previous draw before the new
            // books are shown.
            ResetAllBook();

            //根据是否美术生 显示1~2个学习活动
            List<StudyThing> studyThings;

            // Art students (see IsShowArtClass) draw from the art pool and set
            // YearGetArtClasssItem. That marker makes each slot-1 lookup in this class go through
            // GetYearsArtClasssItem.
            if (IsShowArtClass())
            {
                studyThings = universityDatabase.GetRandomAvailableArtStudyThings(LifePlayer.SelfPlayer.CurrentGrade, LifePlayer.SelfPlayer.ArtType);
                Life.CurrentLife.TriggerBehavior("YearGetArtClasssItem");
            }
            else
            {
                studyThings = universityDatabase.GetRandomAvailableStudyThings(LifePlayer.SelfPlayer.CurrentGrade, LifePlayer.SelfPlayer.ImportantRate.Value);
            }

            if (studyThings != null && studyThings.Count > 0)
            {
                // Only ids are stored, with ChooseIndex -1 and Result false. The draw is saved at
                // once so that reopening the panel shows the same one.
                localStudyThingData = new LocalStudyThingData() { Things = studyThings.Select(o => o.Id).ToList(), ChooseIndex = -1, Result = false };
                ManualRecordLocalData();


                // A draw of more than two things logs an error and shows no book, although the
                // draw has already been saved.
                if (studyThings.Count == 1)
                {
                    ShowOneBook();
                }
                else if (studyThings.Count == 2)
                {
                    ShowTwoBook();
                }
                else
                {
                    Debug.LogError("最多两个学习活动，请检查");
                }
            }
            else
            {//可做的事情为0
                // An empty draw is still saved so that later refreshes take the local-data path,
                // which shows no book for an empty list.
                localStudyThingData = new LocalStudyThingData() { Things = new List<int>(), ChooseIndex = -1, Result = false };
                ManualRecordLocalData();
            }
        }

        /// <summary>
        /// 加载能做的事情 本地数据
        /// </summary>
        private void LoadBooksByLocalData()
        {
            ResetAllBook();

            // The cast expects the marker's user data to be the LocalStudyThingData saved by
            // ManualRecordLocalData.
            localStudyThingData = (LocalStudyThingData)Life.CurrentLife.GetTriggerBehaviorUserData("StudyCanDoThingsLoaded");

            // -1 means no book was clicked yet, so the books are shown as clickable. An empty list
            // shows nothing.
            if (localStudyThingData.ChooseIndex == -1)
            {//还未做事情
                if (localStudyThingData.Things.Count > 0)
                {
                    if (localStudyThingData.Things.Count == 1)
                    {
                        ShowOneBook();
                    }
                    else if (localStudyThingData.Things.Count == 2)
                    {
                        ShowTwoBook();
                    }
                    else
                    {
                        Debug.LogError("最多两个学习活动，请检查");
                    }
                }
            }
            else
            {//已做事情
                // In a finished round, only the matching container is turned on and no new click
                // listeners are added. SetCanDoThingStatus fills in the texts and the finish/fail
                // marks and disables the buttons.
                m_OneBookRectTransform.gameObject.SetActive(localStudyThingData.Things.Count == 1);
                m_TwoBooksRectTransform.gameObject.SetActive(localStudyThingData.Things.Count == 2);

                SetCanDoThingStatus(localStudyThingData.Result, true);
            }
        }
        private void ShowTwoBook()
        {
            m_TwoBooksRectTransform.gameObject.SetActive(true);
            m_OneBookRectTransform.gameObject.SetActive(false);

            // Slot 0 always comes from the database. Slot 1 uses the art item when the art marker
            // is set.
            StudyThing firstData = universityDatabase.GetStudyThingById(localStudyThingData.Things[0]);

            StudyThing secondData = null;

            if (Life.CurrentLife.IsBehaviorTriggered("YearGetArtClasssItem"))
            {
                secondData = Life.CurrentLife.GetYearsArtClasssItem(LifePlayer.SelfPlayer.ArtType, localStudyThingData.Things[1]);
            }
            else
            {
                secondData = universityDatabase.GetStudyThingById(localStudyThingData.Things[1]);
            }

            m_Book1ThingTitleTextMeshProUGUI.text = firstData.Name;
            m_Book1ThingNameTextMeshProUGUI.text = firstData.Thing;
            m_Book1PossibleImpactTextMeshProUGUI.text = firstData.PossibleImpact;
            m_Book1Button.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_Book1Button, () =>
            {
                // This guard lets only the first click on either book start a thing.
                // HandleThingDone and ShowQuestionResult later read ChooseIndex to find that
                // thing.
                if (localStudyThingData.ChooseIndex == -1)
                {
                    Debug.Log($"执行{firstData.Name}");
                    localStudyThingData.ChooseIndex = 0;
                    firstData.HandleThing();

                    // After a book is chosen, SetAdBtn decides whether the ad refresh button is
                    // shown.
                    SetAdBtn();
                }
            });


            m_Book2ThingTitleTextMeshProUGUI.text = secondData.Name;
            m_Book2ThingNameTextMeshProUGUI.text = secondData.Thing;
            m_Book2PossibleImpactTextMeshProUGUI.text = secondData.PossibleImpact;
            m_Book2Button.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_Book2Button, () =>
            {
                if (localStudyThingData.ChooseIndex == -1)
                {
                    Debug.Log($"执行{secondData.Name}");
                    localStudyThingData.ChooseIndex = 1;
                    secondData.HandleThing();

                    SetAdBtn();
                }

            });

        }
        private void ShowOneBook()
        {
            m_TwoBooksRectTransform.gameObject.SetActive(false);
            m_OneBookRectTransform.gameObject.SetActive(true);

            // The single book is always looked up in the database by id.
            StudyThing data = universityDatabase.GetStudyThingById(localStudyThingData.Things[0]);

            m_Book3ThingTitleTextMeshProUGUI.text = data.Name;
            m_Book3ThingNameTextMeshProUGUI.text = data.Thing;
            m_Book3PossibleImpactTextMeshProUGUI.text = data.PossibleImpact;
            m_Book3Button.onClick.RemoveAllListeners();
            // Each click sets ChooseIndex to 0 and starts the thing. SetCanDoThingStatus disables
            // this button once a result is shown.
            CustomHelper.AddListenerWithAudio(m_Book3Button, () =>
            {
                Debug.Log($"执行{data.Name}");
                localStudyThingData.ChooseIndex = 0;
                data.HandleThing();

                SetAdBtn();
            });
        }
        private void ResetAllBook()
        {
            //都设置为未完成的状态
            m_Book1IconImage.gameObject.SetActive(true);
            m_Book1FinishImage.gameObject.SetActive(false);
            m_Book1FailImage.gameObject.SetActive(false);

            m_Book2IconImage.gameObject.SetActive(true);
            m_Book2FinishImage.gameObject.SetActive(false);
            m_Book2FailImage.gameObject.SetActive(false);

            m_Book3IconImage.gameObject.SetActive(true);
            m_Book3FinishImage.gameObject.SetActive(false);
            m_Book3FailImage.gameObject.SetActive(false);

            // Only the two-book buttons have a Mask; SetCanDoThingStatus turns it on over the book
            // that was not chosen.
            m_Book1Button.transform.Find("Mask").gameObject.SetActive(false);
            m_Book2Button.transform.Find("Mask").gameObject.SetActive(false);

            m_Book1Button.enabled = true;
            m_Book2Button.enabled = true;
            m_Book3Button.enabled = true;
        }

        private void ShowQuestionResult(DialogObject dialogObj, int choooseIndex)
        {
            // The correct answer is original index 0. choooseIndex is the original index carried
            // by the clicked option, not its screen position.
            bool result = choooseIndex == 0;

            // Converts the original index to a display position. With locateList [1,2,0,3],
            // picking answer 3 gives position 3 and picking answer 1 gives position 0.
            int getChooseIndex = locateList.FindIndex(item => item == choooseIndex);


            // Only a wrong pick is marked here. RightAnserChangeColor highlights the correct
            // option after this method returns.
            if (!result)
            {//错
                SpriteAtlas atlas = DatabaseSet.GetAsset<SpriteAtlas>("Dialog");
                var targetOption = dialogObj.OptionContainer.GetChild(getChooseIndex);
                targetOption.GetComponent<Image>().sprite = atlas.GetSprite("Test_Options3");
                targetOption.Find("IndexIcon/IndexLabel").GetComponent<TextMeshProUGUI>().color = Constant.Color.QuestionResultRed;
                targetOption.Find("Label").GetComponent<TextMeshProUGUI>().color = Constant.Color.QuestionResultRed;

                Image resultImage = targetOption.Find("Result").GetComponent<Image>();
                resultImage.sprite = atlas.GetSprite("Test_Wrong");

                resultImage.SetNativeSize();

                // The result icon fades to full opacity over 0.3 seconds through DOTween.
                resultImage.DOFade(1, 0.3f);
            }

            // Confirm reports 1 for correct and 0 for wrong to the chosen thing, taking slot 1
            // from the art item when the art marker is set, as elsewhere.
            dialogObj.SetQuestionResultConfirmButtonStatus(true, () =>
            {
                if(localStudyThingData.ChooseIndex == 1 && Life.CurrentLife.IsBehaviorTriggered("YearGetArtClasssItem"))
                {
                    StudyThing second = Life.CurrentLife.GetYearsArtClasssItem(LifePlayer.SelfPlayer.ArtType, localStudyThingData.Things[1]);
                    second.HandleResult(result == true ? 1 : 0);
                }
                else
                {
                    StudyThing data = universityDatabase.GetStudyThingById(localStudyThingData.Things[localStudyThingData.ChooseIndex]);
                    data.HandleResult(result == true ? 1 : 0);
                }
            });
        }
        private void RightAnserChangeColor(Transform target)
        {
            // Unity's implicit bool check skips a null or destroyed transform.
            if (target)
            {
                SpriteAtlas atlas = DatabaseSet.GetAsset<SpriteAtlas>("Dialog");

                target.GetComponent<Image>().sprite = atlas.GetSprite("Test_Options1");
                target.Find("IndexIcon/IndexLabel").GetComponent<TextMeshProUGUI>().color = Constant.Color.QuestionResultGreen;
                target.Find("Label").GetComponent<TextMeshProUGUI>().color = Constant.Color.QuestionResultGreen;

                Image resultImage = target.Find("Result").GetComponent<Image>();
                resultImage.sprite = atlas.GetSprite("Test_Right");

                resultImage.SetNativeSize();

                resultImage.DOFade(1, 0.3f);
            }
        }

        private List<int> SetRandomSiblingIndex(int brotherCount, Transform target)
        {
            // Starts as 0..brotherCount-1, one entry per option, in the order the options were
            // added.
            List<int> locateList = new List<int>();

            for (int i = 0; i < brotherCount; i++)
            {
                locateList.Add(i);
            }

            // IFixedRandom picks the position the correct option moves to.
            int random = App.Make<IFixedRandom>().Range(0,brotherCount-1);

            // This only matches the list when target started as child 0, which is how
            // HandleUIDoThingsQuestion calls it.
            target.SetSiblingIndex(random);

            Debug.Log($"第{random + 1}个是正确答案");

            // Moving entry 0 to the same position keeps list[i] equal to the original index of the
            // option now at position i. For count 3 and random 1: [0,1,2] becomes [1,2] and then
            // [1,0,2].
            int temp = locateList[0];

            locateList.RemoveAt(0);

            locateList.Insert(random,temp);

            return locateList;
        }

        private void RecordThingResult(bool result)
        {
            // Saves Result together with the ChooseIndex set by the book click.
            localStudyThingData.Result = result;
            ManualRecordLocalData();
        }

        private void ManualRecordLocalData()
        {
            // Updates the marker's data when the marker already exists, otherwise triggers it with
            // the data. Both paths leave StudyCanDoThingsLoaded set.
            if (Life.CurrentLife.GetBehaviorTriggerInfo("StudyCanDoThingsLoaded").HasValue)
            {
                Life.CurrentLife.ChangeTriggerBehaviorData("StudyCanDoThingsLoaded", localStudyThingData);
            }
            else
            {
                Life.CurrentLife.TriggerBehavior("StudyCanDoThingsLoaded", localStudyThingData);
            }
        }

        public bool IsShowArtClass()
        {
            // Returns true for an art student with three schools in the history, or with four when
            // also an art major. When CustomHelper.DebugClose is false, it returns true
            // regardless.
            if (LifePlayer.SelfPlayer.SchoolHistory.Count == 3 && LifePlayer.SelfPlayer.ArtType != ArtType.None)
            {
                return true;
            }
            else if (LifePlayer.SelfPlayer.SchoolHistory.Count == 4 && LifePlayer.SelfPlayer.ArtType != ArtType.None && LifePlayer.SelfPlayer.IsArtMajor)
            {
                return true;
            }
            else if(!CustomHelper.DebugClose)
            {
                return true;
            }

            return false;
        }

        private void SetCanDoThingStatus(bool result,bool isLocalData = false)
        {
            // With one book, the icon is hidden and only the finish or the fail image is shown.
            // Any count other than one or two, including zero, reaches the throw below.
            if (localStudyThingData.Things.Count == 1)
            {
                m_Book3Button.enabled = false;
                m_Book3IconImage.gameObject.SetActive(false);
                m_Book3FinishImage.gameObject.SetActive(result);
                m_Book3FailImage.gameObject.SetActive(!result);

                // isLocalData fills in the texts, because the local-data path does not call
                // ShowOneBook or ShowTwoBook.
                if (isLocalData)
                {
                    StudyThing data = universityDatabase.GetStudyThingById(localStudyThingData.Things[0]);

                    m_Book3ThingTitleTextMeshProUGUI.text = data.Name;
                    m_Book3ThingNameTextMeshProUGUI.text = data.Thing;
                    m_Book3PossibleImpactTextMeshProUGUI.text = data.PossibleImpact;
                }

            }
            else if (localStudyThingData.Things.Count == 2)
            {
                // Both buttons are disabled so no second thing can be started this round.
                m_Book1Button.enabled = false;
                m_Book2Button.enabled = false;

                m_Book1IconImage.gameObject.SetActive(true);
                m_Book2IconImage.gameObject.SetActive(true);
                // Only the chosen book gets a mark and the other is masked. For example,
                // ChooseIndex 1 with result false turns Book2Fail on, masks Book1 and leaves Book2
                // unmasked.
                m_Book1FinishImage.gameObject.SetActive(result && localStudyThingData.ChooseIndex == 0);
                m_Book1FailImage.gameObject.SetActive(!result && localStudyThingData.ChooseIndex == 0);

                m_Book2FinishImage.gameObject.SetActive(result && localStudyThingData.ChooseIndex == 1);
                m_Book2FailImage.gameObject.SetActive(!result && localStudyThingData.ChooseIndex == 1);

                m_Book1Button.transform.Find("Mask").gameObject.SetActive(localStudyThingData.ChooseIndex != 0);
                m_Book2Button.transform.Find("Mask").gameObject.SetActive(!(localStudyThingData.ChooseIndex == 1));

                if (isLocalData)
                {
                    StudyThing firstData = universityDatabase.GetStudyThingById(localStudyThingData.Things[0]);

                    // secondData is first looked up by id, then replaced by the art item when the
                    // art marker is set.
                    var secondData = universityDatabase.GetStudyThingById(localStudyThingData.Things[1]);

                    if (Life.CurrentLife.IsBehaviorTriggered("YearGetArtClasssItem"))
                    {
                        secondData = Life.CurrentLife.GetYearsArtClasssItem(LifePlayer.SelfPlayer.ArtType, localStudyThingData.Things[1]);
                    }

                    m_Book1ThingTitleTextMeshProUGUI.text = firstData.Name;
                    m_Book1ThingNameTextMeshProUGUI.text = firstData.Thing;
                    m_Book1PossibleImpactTextMeshProUGUI.text = firstData.PossibleImpact;

                    m_Book2ThingTitleTextMeshProUGUI.text = secondData.Name;
                    m_Book2ThingNameTextMeshProUGUI.text = secondData.Thing;
                    m_Book2PossibleImpactTextMeshProUGUI.text = secondData.PossibleImpact;
                }
            }
            else
            {
                throw new Exception("不可能出现的情况");
            }
        }

        private void ArtStudentChangeBookIcon()
        {
            // Only book 2 changes its art, since slot 1 is where the art thing goes. SetNativeSize
            // resizes each image to its new sprite.
            if (IsShowArtClass())
            {
                m_Book2IconImage.sprite = generalAtlas.GetSprite("Img_ArtClassCardBg");
                m_Book2FailImage.sprite = generalAtlas.GetSprite("Img_ArtClassCardBgFail");
                m_Book2FinishImage.sprite = generalAtlas.GetSprite("Img_ArtClassCardBgFinish");

                m_Book2IconImage.SetNativeSize();
                m_Book2FailImage.SetNativeSize();
                m_Book2FinishImage.SetNativeSize();
            }
            else
            {
                m_Book2IconImage.sprite = generalAtlas.GetSprite("Img_student_BookBg1");
                m_Book2FailImage.sprite = generalAtlas.GetSprite("Img_student_Book1FailBg");
                m_Book2FinishImage.sprite = generalAtlas.GetSprite("Img_student_Book1FinishBg");

                m_Book2IconImage.SetNativeSize();
                m_Book2FailImage.SetNativeSize();
                m_Book2FinishImage.SetNativeSize();
            }
           

        }

        private void ShowStudyReward()
        {
            // Runs once per CheckNewStudyReward marker and sets the marker at the end so later
            // refreshes skip it.
            if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.CheckNewStudyReward))
            {
                List<LifeReward> studyRewards = LifePlayer.SelfPlayer.GetStudyRewardsThisYear();

                // The red point is shown only when there is more than one reward. The tip below
                // opens whenever there is at least one.
                m_BtnAreaUIGroup.ShowRedPoint(studyRewards.Count > 1);

                if (studyRewards.Count > 0)
                {
                    CustomTipFactory.Show<LifeShowGiveReward>(studyRewards, null);
                }

                Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.CheckNewStudyReward);
            }
        }


        /// <summary>
        /// These forward to the activity window sub-groups, passing the optional user data through.
        /// </summary>
        public void OpenClassActivityWindow(object userdata = null) => m_ClassActivityWindowUIGroup.Open(userdata);

        public void OpenUniversityActivityWindow(object userdata = null) => m_UniversityActivityWindowUIGroup.Open(userdata);

        private void SetAdBtn()
        {
            // If the ad refresh was already used, the button is hidden. Otherwise ShowItemLookAd
            // is set so that OnOpen shows the button again next time, and it is shown now.
            if (Life.CurrentLife.IsBehaviorTriggered("YearGetArtClasssItemLookAd"))
            {
                m_OneBookRectTransform.parent.Find("AdBtn").gameObject.SetActive(false);
            }
            else
            {
                Life.CurrentLife.TriggerBehavior("YearGetArtClasssShowItemLookAd");
                m_OneBookRectTransform.parent.Find("AdBtn").gameObject.SetActive(true);
            }
        }

        private void OnAdBtn()
        {
            // The ad button is found by name next to the book containers.
            Button btn = m_OneBookRectTransform.parent.Find("AdBtn").GetComponent<Button>();

            CustomHelper.AddListenerWithAudio(btn, () =>
            {
                // Confirming the ad clears the stored draw and the show marker, sets the used
                // marker so SetAdBtn hides the button later, hides it now and loads the books
                // again.
                DialogFactory.Dialog(EnumDialogType.Event).SetTitle("刷新学习任务").AddText("是否刷新学习任务").AddAdOption(Constant.LocStr.OK, "刷新学习卡片", () =>
                {
                    Life.CurrentLife.ClearTirggerBehavior("YearGetArtClasssShowItemLookAd");
                    Life.CurrentLife.ClearTirggerBehavior("StudyCanDoThingsLoaded");

                    Life.CurrentLife.TriggerBehavior("YearGetArtClasssItemLookAd");
                    btn.gameObject.SetActive(false);

                    // This is the same book-loading step as in RefreshStudyCareerPanel. With the
                    // loaded marker just cleared, it is expected to draw a new set through
                    // LoadCanDoThings.
                    if (!Life.CurrentLife.IsBehaviorTriggered("StudyCanDoThingsLoaded"))
                    {
                        LoadCanDoThings();
                    }
                    else
                    {
                        if (!m_OneBookRectTransform.gameObject.activeSelf && !m_TwoBooksRectTransform.gameObject.activeSelf)
                        {
                            LoadBooksByLocalData();
                        }
                    }

                }).AddOption(Constant.LocStr.Cancel, null).Show();
            });
        }

        public override void InstallField()
        {
            // Binds every sub-group and widget by hierarchy path under this form's Transform. If a
            // child is renamed or moved, the matching Find returns null and this method throws.
            base.InstallField();

            // Each sub-group is created, bound to its GameObject and given this form as parent,
            // before InitSubUIGroup calls its OnInit.
            m_StudentCardUIGroup = Activator.CreateInstance<StudentCardUIGroup>();
            m_StudentCardUIGroup.BindGameObject(Transform.Find("StudentCard").gameObject);
            m_StudentCardUIGroup.BindParent(this);

            m_GradesBlackbordUIGroup = Activator.CreateInstance<GradesBlackbordUIGroup>();
            m_GradesBlackbordUIGroup.BindGameObject(Transform.Find("GradesBlackbord").gameObject);
            m_GradesBlackbordUIGroup.BindParent(this);

            m_BtnAreaUIGroup = Activator.CreateInstance<BtnAreaUIGroup>();
            m_BtnAreaUIGroup.BindGameObject(Transform.Find("BtnArea").gameObject);
            m_BtnAreaUIGroup.BindParent(this);

            m_ClassActivityWindowUIGroup = Activator.CreateInstance<ClassActivityWindowUIGroup>();
            m_ClassActivityWindowUIGroup.BindGameObject(Transform.Find("ClassActivityWindow").gameObject);
            m_ClassActivityWindowUIGroup.BindParent(this);

            m_UniversityActivityWindowUIGroup = Activator.CreateInstance<UniversityActivityWindowUIGroup>();
            m_UniversityActivityWindowUIGroup.BindGameObject(Transform.Find("UniversityActivityWindow").gameObject);
            m_UniversityActivityWindowUIGroup.BindParent(this);

            m_TwoBooksRectTransform = Transform.Find("Desk/TwoBooks").GetComponent<RectTransform>();
            m_Book1Button = Transform.Find("Desk/TwoBooks/Book1").GetComponent<Button>();
            m_Book1IconImage = Transform.Find("Desk/TwoBooks/Book1/Book1Icon").GetComponent<Image>();
            m_Book1FinishImage = Transform.Find("Desk/TwoBooks/Book1/Book1Finish").GetComponent<Image>();
            m_Book1FailImage = Transform.Find("Desk/TwoBooks/Book1/Book1Fail").GetComponent<Image>();
            m_Book1ThingTitleTextMeshProUGUI = Transform.Find("Desk/TwoBooks/Book1/Book1ThingTitle").GetComponent<TextMeshProUGUI>();
            m_Book1ThingNameTextMeshProUGUI = Transform.Find("Desk/TwoBooks/Book1/Book1ThingName").GetComponent<TextMeshProUGUI>();
            m_Book1PossibleImpactTextMeshProUGUI = Transform.Find("Desk/TwoBooks/Book1/Book1PossibleImpact").GetComponent<TextMeshProUGUI>();
            m_Book2Button = Transform.Find("Desk/TwoBooks/Book2").GetComponent<Button>();
            m_Book2IconImage = Transform.Find("Desk/TwoBooks/Book2/Book2Icon").GetComponent<Image>();
            m_Book2FinishImage = Transform.Find("Desk/TwoBooks/Book2/Book2Finish").GetComponent<Image>();
            m_Book2FailImage = Transform.Find("Desk/TwoBooks/Book2/Book2Fail").GetComponent<Image>();
            m_Book2ThingTitleTextMeshProUGUI = Transform.Find("Desk/TwoBooks/Book2/Book2ThingTitle").GetComponent<TextMeshProUGUI>();
            m_Book2ThingNameTextMeshProUGUI = Transform.Find("Desk/TwoBooks/Book2/Book2ThingName").GetComponent<TextMeshProUGUI>();
            m_Book2PossibleImpactTextMeshProUGUI = Transform.Find("Desk/TwoBooks/Book2/Book2PossibleImpact").GetComponent<TextMeshProUGUI>();
            m_OneBookRectTransform = Transform.Find("Desk/OneBook").GetComponent<RectTransform>();
            m_Book3Button = Transform.Find("Desk/OneBook/Book3").GetComponent<Button>();
            m_Book3IconImage = Transform.Find("Desk/OneBook/Book3/Book3Icon").GetComponent<Image>();
            m_Book3FinishImage = Transform.Find("Desk/OneBook/Book3/Book3Finish").GetComponent<Image>();
            m_Book3FailImage = Transform.Find("Desk/OneBook/Book3/Book3Fail").GetComponent<Image>();
            m_Book3ThingTitleTextMeshProUGUI = Transform.Find("Desk/OneBook/Book3/Book3ThingTitle").GetComponent<TextMeshProUGUI>();
            m_Book3ThingNameTextMeshProUGUI = Transform.Find("Desk/OneBook/Book3/Book3ThingName").GetComponent<TextMeshProUGUI>();
            m_Book3PossibleImpactTextMeshProUGUI = Transform.Find("Desk/OneBook/Book3/Book3PossibleImpact").GetComponent<TextMeshProUGUI>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        public override void InitSubUIGroup(object userData)
        {
            // Form lifecycle calls are forwarded to all five sub-groups in the same fixed order.
            base.InitSubUIGroup(userData);
            m_StudentCardUIGroup.OnInit(userData);
            m_GradesBlackbordUIGroup.OnInit(userData);
            m_BtnAreaUIGroup.OnInit(userData);
            m_ClassActivityWindowUIGroup.OnInit(userData);
            m_UniversityActivityWindowUIGroup.OnInit(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            // Runs each sub-group's update on every form update.
            m_StudentCardUIGroup.OnUpdate();
            m_GradesBlackbordUIGroup.OnUpdate();
            m_BtnAreaUIGroup.OnUpdate();
            m_ClassActivityWindowUIGroup.OnUpdate();
            m_UniversityActivityWindowUIGroup.OnUpdate();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            // Passes the form's open user data on to each sub-group.
            m_StudentCardUIGroup.OnFormOpen(userData);
            m_GradesBlackbordUIGroup.OnFormOpen(userData);
            m_BtnAreaUIGroup.OnFormOpen(userData);
            m_ClassActivityWindowUIGroup.OnFormOpen(userData);
            m_UniversityActivityWindowUIGroup.OnFormOpen(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            // Releases each sub-group when the form is disposed.
            m_StudentCardUIGroup.Release();
            m_GradesBlackbordUIGroup.Release();
            m_BtnAreaUIGroup.Release();
            m_ClassActivityWindowUIGroup.Release();
            m_UniversityActivityWindowUIGroup.Release();
        }
    }
}
