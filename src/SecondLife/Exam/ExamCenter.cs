/*
 * Runs the game's school exams through static members that hold the state of one exam at a time.
 * StartExam resets the shared counters and dispatches by exam kind. The high exam shows a rules
 * panel, then chains four timed subject papers through nested callbacks, drawing questions so that
 * no question repeats across subjects. The last paper's callback scores the exam, saves it as an
 * event and offers a choice between the university volunteer form and skipping university. The
 * middle exam only opens its panel, and its scores come back later through MiddleExamResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using CatLib.EventDispatcher;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDeathReview;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeQuestion;
using SecondLife.Game.LifeStickers;
using SecondLife.Data.AchievementTask;
using SecondLife.Evnets;
using SecondLife.Helper;
using SecondLife.Systems;
using SecondLife.UI;
using UnityEngine;
using UnityEngine.UI;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Helper;
using static Wingjoy.Framework.Runtime.CoreMain;
using Wingjoy.Framework.Runtime.HotFix;
using HotFixUIForm;
using TMPro;
using WingjoyEventSource.Runtime.Facotries;
namespace SecondLife.Exam
{
    using UI = Wingjoy.Framework.Runtime.HotFix.UI;

    /// <summary>
    /// Static exam coordinator; its fields are shared by every exam run, so only one exam should be
    /// in progress at a time.
    /// </summary>
    public class ExamCenter
    {
        /// <summary>
        /// 高考总共对了几个题
        /// </summary>
        public static int TotalRightNum = 0;

        /// <summary>
        /// Questions already used in the current high exam; StartHighExam clears it and each
        /// subject paper adds its accepted draw, so later subjects can reject repeats.
        /// </summary>
        private static List<Question> HighQuestions = new List<Question>();

        /// <summary>
        /// 单科各等第人数统计
        /// </summary>
        public static Dictionary<EnumSubject, int> SingleSubjectGradeDic;

        /// <summary>
        /// 开始考试
        /// </summary>
        public static void StartExam(EnumExam exam)
        {
            App.Make<AudioManager>().Play(EnumExamAudio.Ring);
            // Reset before dispatch so counts from an earlier exam never reach this one's scoring.
            TotalRightNum = 0;
            SingleSubjectGradeDic = new Dictionary<EnumSubject, int>();
            switch (exam)
            {
                case EnumExam.MidExam:
                    StartMiddleExam();
                    break;
                case EnumExam.HighExam:
                    StartHighExam();
                    break;
                case EnumExam.SingExam:
                    StartSingExam();
                    break;
                case EnumExam.DanceExam:
                    StartDanceExam();
                    break;
                default:
                    // Any exam kind without a branch here fails loudly instead of silently
                    // starting nothing.
                    throw new Exception($"请处理{exam}考试");
            }
        }

        /// <summary>
        /// 考试结束
        /// </summary>
        private static void EndExam(EnumExam exam, GameObject panel)
        {
            Debug.Log($"考试结束，一共对了{TotalRightNum}道题");
            // Only the high exam does work at the end; middle exam scores are reported separately
            // through MiddleExamResult.
            switch (exam)
            {
                case EnumExam.MidExam:
                    break;
                case EnumExam.HighExam:
                    // Scoring runs here, before the dialogs, because it reads
                    // SingleSubjectGradeDic, which is replaced at the end of this method while the
                    // dialogs are still waiting for the player.
                    HighExamResult();
                    DialogObjectExtensions.Show(DialogFactory.Dialog(EnumDialogType.Event, EnumDialogStyle.OnWords, EnumActivitiesType.None, EnumAnimType.None, 0)
                        .SetTitle(Loc.GS("[ExamCenter.ExamEnd]"))
                        .AddText(Loc.GS("[ExamCenter.willGoToVoluntary]"))
                        .AddOption(Constant.LocStr.OK, () =>
                        {
                            // Reads the four subject scores by index, so the latest school history
                            // entry must hold at least four scores.
                            var scores = SelfPlayer.SchoolHistory.Last().Scores;
                            DialogObjectExtensions.Show(DialogFactory.Dialog(EnumDialogType.Event, EnumDialogStyle.OnWords, EnumActivitiesType.None, EnumAnimType.None, 0)
                                .SetTitle(Loc.GS("[ExamCenter.HighExam]"))
                                .AddExamGradeItemText(string.Format(Loc.GS("[ExamGrade.High1]"), scores[0], scores[1], scores[2], scores[3]),
                                    string.Format(Loc.GS("[ExamGrade.High2]"), $"<size=60>{scores.Sum()}</size>"),
                                    true)
                                .AddOption(Loc.GS("[ExamCenter.FillInTheVolunteer]"),
                                    () =>
                                    {
                                        // Choosing to fill in the form fires the review-photo
                                        // event and the score achievement check, then removes the
                                        // final paper panel and opens the volunteer panel.
                                        App.Make<IEventDispatcher>().Raise(PhotoHelper.TakeDeathReviewPhotoEvent, new ReviewUserData(EnumDeathReviewPoint.VoluntarilyPhoto, SelfPlayer.HighScoreSum.ToString()));
                                        App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.EnterUniversityScore, SelfPlayer.HighScoreSum);
                                        panel.gameObject.SetActive(false);
                                        GameObject.Destroy(panel);
                                        CoreHotFix.UI.Open<StudentVoluntaryPanel>(UI.OpenMode.TopSwitch);
                                    })
                                .AddOption(Constant.LocStr.LetMeThink,
                                    () =>
                                    {
                                        // Choosing to wait removes the paper panel and records a
                                        // skipped university with no university or major, the
                                        // one-year pay way and a fee of 0.
                                        panel.gameObject.SetActive(false);
                                        GameObject.Destroy(panel);
                                        HandleStudentVoluntary(true, null, null, EnumUniversityFeePayway.OneYear, 0);
                                        App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.HideHighExam);
                                        CoreHotFix.UI.SendUIMessage("RefreshIdentityButton", null);
                                        
                                        App.Make<AudioManager>().StopBGMusic();
                                        // Every form is closed before reopening the top info panel
                                        // as a cover; the main canvas opens only in that panel's
                                        // open callback, so it ends up over the info panel.
                                        CoreHotFix.UI.CloseAll();
                                        CoreHotFix.UI.Open<HotFixUIForm.TopInfoPanel>(UI.OpenMode.Cover, null, (infoPanel) =>
                                        {
                                            CoreHotFix.UI.Open<HotFixUIForm.MainCanvasPanel>(UI.OpenMode.TopSwitch);
                                        });
                                    })
                                , EnumDialogPriorityType.Critical, null, EnumSfxAudio.UI_Click);
                            // The finish sound and background music start when OK is chosen, right
                            // after the score dialog is queued.
                            App.Make<AudioManager>().Play(EnumExamAudio.HighExamFinish);
                            App.Make<AudioManager>().PlayBGMusic();
                        }), EnumDialogPriorityType.Critical, null, EnumSfxAudio.UI_Click)
                        .SetCustomAcitonOnDialogDestroy(() =>
                        {
                            // Runs whenever the first result dialog is destroyed, whatever option
                            // closed it.
                            LifePlayer.ShowMidHighExamNumOne(SelfPlayer, false);
                        });
                    break;
                default:
                    break;
            }

            // These resets run as soon as the dialogs are queued, not after the player answers
            // them.
            TotalRightNum = 0;
            SingleSubjectGradeDic = new Dictionary<EnumSubject, int>();
        }

        /// <summary>
        /// 开始中考
        /// </summary>
        private static void StartMiddleExam()
        {
            Debug.Log("开始中考");
            DialogFactory.Dialog(EnumDialogType.Event, EnumDialogStyle.OnWords, EnumActivitiesType.None, EnumAnimType.None, 0)
                .SetTitle(Loc.GS("[ExamCenter.MiddleExam]"))
                .AddText(Loc.GS("[ExamCenter.MiddleExamReadyTip]"))
                .AddOption(Constant.LocStr.AllReady, async () =>
                {
                    // The player model is hidden and the main canvas fade is awaited before the
                    // exam panel opens, so the panel never appears over the canvas while it is
                    // still visible.
                    var c = CoreHotFix.UI.Get<HotFixUIForm.MainCanvasPanel>();
                    c.HidePlayerModel();
                    await UIAnim.HideFade(c.GameObject);
                    CoreHotFix.UI.Open<MiddleExamPanel>(UI.OpenMode.TopSwitch);
                })
                .Show(EnumDialogPriorityType.Critical, null, EnumSfxAudio.UI_Click);
        }

        /// <summary>
        /// 开始高考
        /// </summary>
        private static void StartHighExam()
        {
            App.Make<AudioManager>().StopBGMusic();
            CoreHotFix.UI.CloseAll();
            Debug.Log("开始高考");
            // Starting a new high exam forgets the previous exam's questions, so repeats are only
            // blocked within one exam.
            HighQuestions.Clear();
            ShowExamStart(EnumExam.HighExam, () =>
            {
                // Each paper gets a base of 25 plus the talent bonus, truncated by the int cast;
                // for example, a bonus of 5.7 gives 25 + 5 = 30.
                int time = 25 + (int)Life.CurrentLife.TalentValue.SpecialZiDanShijian.AddTime;
                // The papers run in the fixed order Chinese, Math, English, Science, each starting
                // only when the previous one calls back; the panels handed to the middle callbacks
                // are not used.
                StartSubjectExam(EnumExam.HighExam, EnumSubject.Chinese, time, (panel1) =>
                {
                    StartSubjectExam(EnumExam.HighExam, EnumSubject.Math, time, (panel2) =>
                    {
                        StartSubjectExam(EnumExam.HighExam, EnumSubject.English, time, (panel3) =>
                        {
                            // Only the last paper passes last as true, and its panel is the one
                            // EndExam later destroys.
                            StartSubjectExam(EnumExam.HighExam, EnumSubject.Science, time, (panel) =>
                            {
                                EndExam(EnumExam.HighExam, panel);
                            }, true);
                        });
                    });
                });
            });
        }

        /// <summary>
        /// 获得试卷面板
        /// </summary>
        private static Transform GetExamPanel()
        {
            // Both helpers instantiate a prefab fetched by name under the UI root and return the
            // copy's transform.
            return GameObject.Instantiate(DatabaseSet.GetAsset<GameObject>("ExamFakePanel"), CustomHelper.MonoBridge.UIConfig.Root).transform;
        }

        /// <summary>
        /// 获得试卷面板
        /// </summary>
        private static Transform GetStartExamPanel()
        {
            return GameObject.Instantiate(DatabaseSet.GetAsset<GameObject>("StartExamFakePanel"), CustomHelper.MonoBridge.UIConfig.Root).transform;
        }

        /// <summary>
        /// Start button of the most recently shown rules panel, kept static so the toggle handler
        /// can reach it; each call to ShowExamStart replaces it.
        /// </summary>
        static Button startBtn;
        /// <summary>
        /// 显示考试开始
        /// </summary>
        private static void ShowExamStart(EnumExam exam, Action callback)
        {
            var panel = GetStartExamPanel();
            var trans = panel.Find("Root");
            panel.Find("Root/TitleArea/Title").GetComponent<TextMeshProUGUI>().text = GetExamTitle(exam);
            panel.Find("Root/ContentArea/Title").GetComponent<TextMeshProUGUI>().text = Loc.GS("[ExamCenter.MentionList]");
            panel.Find("Root/ContentArea/content").GetComponent<TextMeshProUGUI>().text = Loc.GS("[ExamCenter.HighExamRule]");
            panel.Find("Root/ButtonArea/CheckRead/CheckLabel").GetComponent<TextMeshProUGUI>().text = Loc.GS("[ExamCenter.IHaveReadHighExamRule]");
            panel.Find("Root/ButtonArea/Button/ButtonLabel").GetComponent<TextMeshProUGUI>().text = Constant.LocStr.StartExam;
            startBtn = panel.Find("Root/ButtonArea/Button").GetComponent<Button>();
            // The button stays disabled until the read-the-rules toggle is checked.
            startBtn.interactable = false;
            startBtn.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(startBtn, () =>
            {
                App.Make<AudioManager>().Play(EnumSfxAudio.UI_Comfirm);
                // The rules panel is destroyed before the callback runs, so the first subject
                // paper does not open over it.
                GameObject.Destroy(panel.gameObject);
                callback?.Invoke();
            });

            Toggle t = panel.Find("Root/ButtonArea/CheckRead/toggle").GetComponent<Toggle>();
            t.onValueChanged.RemoveAllListeners();
            t.onValueChanged.AddListener(OnCheckReadToggleValueChanged);
        }

        private static void OnCheckReadToggleValueChanged(bool b)
        {
            // Unity's overloaded comparison also treats a destroyed button as null, so a late
            // toggle event after the panel is gone is ignored.
            if (startBtn != null)
            {
                startBtn.interactable = b;
            }
        }

        /// <summary>
        /// 开始处理单科考试
        /// </summary>
        private static void StartSubjectExam(EnumExam enumExam, EnumSubject enumSubject, int time, Action<GameObject> callback, bool last = false)
        {
            // The entity calls back with its panel GameObject when the paper ends, and that is
            // passed on to the caller's continuation.
            ExamEntity exam = new ExamEntity(GetExamPanel(), enumExam, enumSubject, (panel) =>
            {
                callback?.Invoke(panel);
            });
            List<Question> questions;
            bool haveOneDuplicate;
            // Draws a whole question set for the subject and redraws it if any question was
            // already used, judged by List.Contains and so by Question's equality; there is no
            // retry limit, so it ends only when a draw shares nothing with earlier subjects.
            do
            {
                questions = DatabaseSet.GetHighExamQuestion(enumSubject);
                haveOneDuplicate = false;
                foreach (var question in questions)
                {
                    if (HighQuestions.Contains(question))
                    {
                        haveOneDuplicate = true;
                        break;
                    }
                }
            } while (haveOneDuplicate);

            // Only the accepted draw goes into the history, and this happens before the paper
            // starts.
            HighQuestions.AddRange(questions);

            exam.InputInfo(questions);
            exam.StartCountDown(time, last);
        }

        /// <summary>
        /// Stores five middle exam scores: each is put in an exam event, recorded on the player,
        /// and the event is added to the cached list, which is then saved in full.
        /// </summary>
        public static void MiddleExamResult(int chinese, int math, int english, int science, int physics)
        {
            // 中考语文数学英语科学物理
            Debug.Log($"中考成绩：chinese=>{chinese} math=>{math} english=>{english} science=>{science}  physics=>{physics}");
            var events = WingjoyEventCache.GetEventList();
            var eventClass = WingjoyEventsFactory.CreateEvent<EventPlayerExam>(SelfPlayer.ID);
            eventClass.FillData(EnumExam.MidExam, new[] { chinese, math, english, science, physics });
            SelfPlayer.RecordMiddleScore(chinese, math, english, science, physics);
            events.Add(eventClass);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>
        /// 高考成绩结算
        /// </summary>
        private static void HighExamResult()
        {
            // Each subject's exam score comes from the player's attribute value plus that
            // subject's grade count times 50, as computed by CalSingleSubjectGrade.
            var sinoChSum = AlgorithmHelper.CalHighExamScore(SelfPlayer.Chinese.Value, CalSingleSubjectGrade(EnumSubject.Chinese));
            var sinoMaSum = AlgorithmHelper.CalHighExamScore(SelfPlayer.Mathematics.Value, CalSingleSubjectGrade(EnumSubject.Math));
            var sinoEnSum = AlgorithmHelper.CalHighExamScore(SelfPlayer.English.Value, CalSingleSubjectGrade(EnumSubject.English));
            var sinoScSum = AlgorithmHelper.CalHighExamScore(SelfPlayer.Science.Value, CalSingleSubjectGrade(EnumSubject.Science));

            var events = WingjoyEventCache.GetEventList();
            var player = SelfPlayer;
            var eventClass = WingjoyEventsFactory.CreateEvent<EventPlayerExam>(player.ID);
            eventClass.FillData(EnumExam.HighExam, new[] { sinoChSum, sinoMaSum, sinoEnSum, sinoScSum });
            // Scores are recorded on the player before the history line reads them back through
            // the High properties and HighScoreSum.
            player.CalHighSchoolScores(sinoChSum, sinoMaSum, sinoEnSum, sinoScSum);
            events.Add(eventClass);
            App.Make<IEventStore>().Save(events);
            Life.CurrentLife.HistoryRecordAdd(string.Format(Loc.GS("[ExamCenter.HighExamGradeDesc]"), SelfPlayer.HighChinese, SelfPlayer.HighMathematics, SelfPlayer.HighEnglish, SelfPlayer.HighScience,
                SelfPlayer.HighScoreSum), EnumDecsribeStyle.Normal, EnumStickersUse.Achievement, SelfPlayer.HighScoreSum.ToString());
        }

        public static void HandleStudentVoluntary(bool isSkipUniversity, University university, Major major, EnumUniversityFeePayway payWay,
            long moneyFee)
        {
            var events = WingjoyEventCache.GetEventList();
            var eventClass = WingjoyEventsFactory.CreateEvent<EventPlayerUniversity>(SelfPlayer.ID);
            // When university is skipped, an empty name and major id 0 are stored, so the null
            // university and major are not read here; EnterUniversity still receives them as null.
            if (isSkipUniversity)
            {
                eventClass.FillData(string.Empty, 0, payWay, isSkipUniversity, moneyFee);
            }
            else
            {
                eventClass.FillData(university.Name, major.ID, payWay, isSkipUniversity, moneyFee);
            }

            // Pay way and fee are taken back from the event, so the player and the saved event
            // always hold the same values.
            SelfPlayer.EnterUniversity(university, major, eventClass.PayWay, eventClass.MoneyFee, true,
                eventClass.IsSkipUniversity);
            events.Add(eventClass);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>
        /// 单科成绩算标准分 科目等第 考生比例 赋分分数
        /// </summary>
        private static int CalSingleSubjectGrade(EnumSubject subject)
        {
            // Gives 50 points per counted grade, so a count of 3 gives 150; a subject missing from
            // the dictionary makes the indexer throw KeyNotFoundException.
            return SingleSubjectGradeDic[subject] * 50;
        }

        private static string GetExamTitle(EnumExam exam)
        {
            var player = SelfPlayer;
            // The middle exam title is formatted with the player's current region and city, the
            // high exam title is fixed, and any other kind throws, so only those two kinds can
            // reach ShowExamStart.
            switch (exam)
            {
                case EnumExam.MidExam:
                    return string.Format(Loc.GS("[ExamCenter.HighExamYearDesc2]"), player.CurrentRegion.GetRegionDesc(), player.CurrentCityDefinition.Name);
                case EnumExam.HighExam:
                    return Loc.GS("[ExamCenter.HighExamTitle]");
                default:
                    throw new Exception("请拓展考试类型");
            }
        }

        /// <summary>
        /// The music and dance exams only show a confirm dialog and then open the school selection
        /// panel, using fixed titles and texts instead of localized keys.
        /// </summary>
        private static void StartSingExam()
        {
            Debug.Log("开始艺考音乐");
            DialogFactory.Dialog(EnumDialogType.Event, EnumDialogStyle.OnWords, EnumActivitiesType.None, EnumAnimType.None, 0)
                .SetTitle("艺考")
                .AddText("即将开始音乐考试")
                .AddOption(Constant.LocStr.AllReady, () =>
                {
                    CoreHotFix.UI.Open<SelectSchoolPanel>(UI.OpenMode.TopSwitch);
                })
                .Show(EnumDialogPriorityType.Critical, null, EnumSfxAudio.UI_Click);
        }

        private static void StartDanceExam()
        {
            Debug.Log("开始艺考舞蹈");
            DialogFactory.Dialog(EnumDialogType.Event, EnumDialogStyle.OnWords, EnumActivitiesType.None, EnumAnimType.None, 0)
                .SetTitle("艺考")
                .AddText("即将开始舞蹈考试")
                .AddOption(Constant.LocStr.AllReady, () =>
                {
                    CoreHotFix.UI.Open<SelectSchoolPanel>(UI.OpenMode.TopSwitch);
                })
                .Show(EnumDialogPriorityType.Critical, null, EnumSfxAudio.UI_Click);
        }
    }
}
