/*
 * Runs a timed exam mini-game in which the player pops floating answer and distraction bubbles,
 * then scores the result. OnOpen resets shared state, loads each subject's question list and
 * starts ExamSubject. ExamSubject chains the subjects in a fixed order. For each question,
 * LoadGameAsync waits for a confirm tap and then spawns bubbles through GenerateAnswerAsync and
 * GenerateDistractionsAsync. The first answer bubble to finish its rise records the outcome and
 * cancels the per-question token, and that cancellation is how control returns to the subject
 * loop. MiddleExamEndAsync turns the per-subject right counts into grades, shows them and raises
 * the follow-up events.
 */
namespace HotFixUIForm.MiddleExamPanelNS
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using CatLib;
    using CatLib.EventDispatcher;
    using Cysharp.Threading.Tasks;
    using DG.Tweening;
    using SecondLife.API;
    using SecondLife.Game;
    using SecondLife.Data;
    using SecondLife.Definition.ConstantVariable;
    using SecondLife.Game.LifeAudio;
    using SecondLife.Game.LifeDatabase;
    using SecondLife.Game.LifeDialog;
    using SecondLife.Game.LifeDeathReview;
    using SecondLife.Game.LifeExam;
    using SecondLife.Game.LifeQuestion;
    using SecondLife.Game.LifeStickers;
    using SecondLife.Helper;
    using SecondLife.Systems;
    using SecondLife.UI;
    using TMPro;
    using UnityEngine;
    using UnityEngine.U2D;
    using UnityEngine.UI;
    using Wingjoy.Framework.Runtime;
    using Wingjoy.Framework.Runtime.HotFix;
    using Wingjoy.Framework.Runtime.HotFix.UI;
    using WingjoyEventSource.Runtime.API;
    using Object = UnityEngine.Object;
    using SecondLife.Game.LifeEvent;
    using UnityExtension;
    using EventType = SecondLife.API.EnumEventType;




    /// <summary>
    /// Most fields are shared mutable state between the async question loop and the tween and tap
    /// callbacks it spawns, so they must be reset between questions and between runs.
    /// </summary>
    public class GameUIGroup : UIGroupBase
    {
        private GameObject m_MiddleExamAnswerItem;
        private GameObject m_MiddleExamDistractionItem;
        public List<Question> m_ChineseQuestions;
        public List<Question> m_MathQuestions;
        public List<Question> m_EnglishQuestions;
        public List<Question> m_ComprehensiveQuestions;
        private Question m_CurrentQuestion;
        /// <summary>
        /// Index into m_CurrentSubjectQuestion, set to zero by ExamSubject and advanced by
        /// LoadGameAsync once a question has finished.
        /// </summary>
        private int nowQuestionIndex;
        /// <summary>
        /// Points at one of the four per-subject lists rather than at a copy, so the lists filled
        /// by GetAllQuestions are read directly.
        /// </summary>
        private List<Question> m_CurrentSubjectQuestion;
        private Coroutine subjectCountDownCoroutine;
        private Coroutine distractionBallCoroutine;
        /// <summary>
        /// Tint for an answer bubble that reaches the end of its rise carrying the right answer; a
        /// wrong one turns red instead.
        /// </summary>
        private readonly Color _answerRightColor = new Color32(139, 217, 134, 255);
        private List<AnswerBall> answerBalls;
        private List<Sequence> answersSequences;
        private List<Sequence> skillCds;
        private List<GameObject> answerInstances;
        /// <summary>
        /// Live distraction bubbles mapped to their tweens, so a tween can be killed and its entry
        /// removed when its bubble is destroyed.
        /// </summary>
        private Dictionary<DistractionBall, Sequence> distractionBallDictionary;
        private Dictionary<EnumSubject, float> ResetTimeDic;
        private System.Action m_CurrentCallback;
        private System.Action<int, int, int, int, int> m_CheckProcedureEndCallback;
        private float m_CurrentSubjectRestTime;
        private ExamDatabase m_ExamDatabase;
        private Dictionary<EnumSubject, int> m_MemorySkillAddPointDic;
        private List<Question> m_MissedQueations;
        private List<Question> m_WrongQueations;
        private List<Question> m_RightQuestions;
        private EnumSubject m_LastSubject = EnumSubject.None;
        private SpriteAtlas iconAtlas;
        private MiddleExamConfig middleExamConfig;
        private AudioManager audioManager => App.Make<AudioManager>();
        /// <summary>
        /// Set before a dialog is shown and cleared by its option callback; the async flow polls it
        /// with WaitUntil to block until the player dismisses the dialog.
        /// </summary>
        private bool isDialogShowing;
        /// <summary>
        /// Replaced for every question; cancelling it ends that question's wait, the distraction
        /// spawner and the bubble tweens bound to it.
        /// </summary>
        private CancellationTokenSource CurrentQuestionToken;
        private CancellationTokenSource countDownCancel;
        /// <summary>
        /// True during the short pause after an answer lands; it stops the distraction loop and the
        /// countdown loop from running on.
        /// </summary>
        private bool isTaskPausing;

        [SerializeField]
        private MiddleExamPanel m_Parent;
        [SerializeField]
        private RectTransform m_FlyRootRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_SubjectNameTextMeshProUGUI;
        [SerializeField]
        private Image m_TopRootImage;
        [SerializeField]
        private TextMeshProUGUI m_QuestionIndexLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_QuestionContentTextMeshProUGUI;
        [SerializeField]
        private Image m_MidTipImage;
        [SerializeField]
        private TextMeshProUGUI m_MidTitleTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_MidContentTextMeshProUGUI;
        [SerializeField]
        private Button m_ConfirmQuestionButton;

        /// <summary>
        /// Used as a dictionary key with the struct's default field-wise equality, so two entries
        /// match only when both the type and the same GameObject reference match.
        /// </summary>
        private struct DistractionBall
        {
            public EnumExamDisturbanceType ballType;
            public GameObject ballEntity;

            public DistractionBall(EnumExamDisturbanceType type, GameObject ball)
            {
                this.ballType = type;
                this.ballEntity = ball;
            }
        }

        /// <summary>
        /// Speed receives the travel duration computed in GenerateAnswerAsync rather than a
        /// distance per second.
        /// </summary>
        private struct AnswerBall
        {
            public bool IsRight;
            public GameObject ballEntity;
            public float Speed;

            public AnswerBall(bool right, GameObject btn, float speed)
            {
                this.IsRight = right;
                this.ballEntity = btn;
                this.Speed = speed;
            }
        }


        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitVariable();
        }

        /// <summary>
        /// The order matters: ResetGame clears the collections that InitVariable built in OnInit,
        /// and questions must be loaded before ExamSubject reads them. The exam runs
        /// fire-and-forget.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            audioManager.Play(EnumSfxAudio.Button);
            ResetGame();
            InitGame();
            GetAllQuestions();
            ExamSubject(EnumSubject.中文).Forget();
        }

        /// <summary>
        /// Builds every collection once per panel lifetime; ResetGame and SwitchQueastionReset only
        /// clear them afterwards.
        /// </summary>
        private void InitVariable()
        {
            this.m_ExamDatabase = DatabaseSet.GetDatabase<ExamDatabase>();
            this.m_MiddleExamAnswerItem = DatabaseSet.GetAsset<GameObject>("MiddleExamAnswerItem");
            this.m_MiddleExamDistractionItem = DatabaseSet.GetAsset<GameObject>("MiddleExamDistraqctionItem");
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            middleExamConfig = DatabaseSet.GetDatabase<NumericalDatabase>().MiddleExamConfig;
            answersSequences = new List<Sequence>();
            skillCds = new List<Sequence>();
            answerInstances = new List<GameObject>();
            m_MissedQueations = new List<Question>();
            m_WrongQueations = new List<Question>();
            m_RightQuestions = new List<Question>();
            answerBalls = new List<AnswerBall>();
            ResetTimeDic = new Dictionary<EnumSubject, float>();
            distractionBallDictionary = new Dictionary<DistractionBall, Sequence>();
            m_MemorySkillAddPointDic = new Dictionary<EnumSubject, int>();
        }

        private void InitGame()
        {
            int num = LifePlayer.SelfPlayer.Virtue.Value + LifePlayer.SelfPlayer.Health.Value + LifePlayer.SelfPlayer.Mood.Value;
            _ = (num) * 1.0f / 3;
        }

        /// <summary>
        /// All four subjects are fetched up front with the same level id, so later subject switches
        /// only swap references.
        /// </summary>
        private void GetAllQuestions()
        {
            int levelid = 2;
            m_ChineseQuestions = DatabaseSet.GetMiddleExamQuestion(EnumSubject.中文, levelid);
            m_MathQuestions = DatabaseSet.GetMiddleExamQuestion(EnumSubject.数学, levelid);
            m_EnglishQuestions = DatabaseSet.GetMiddleExamQuestion(EnumSubject.英语, levelid);
            m_ComprehensiveQuestions = DatabaseSet.GetMiddleExamQuestion(EnumSubject.综合, levelid);
        }

        /// <summary>
        /// On an unexpected subject the error is logged and m_CurrentSubjectQuestion keeps its
        /// previous list.
        /// </summary>
        private void GetCurrentSubjectQuestions(EnumSubject subject)
        {
            switch (subject)
            {
                case EnumSubject.中文:
                    m_CurrentSubjectQuestion = (m_ChineseQuestions);
                    break;
                case EnumSubject.数学:
                    m_CurrentSubjectQuestion = (m_MathQuestions);
                    break;
                case EnumSubject.英语:
                    m_CurrentSubjectQuestion = (m_EnglishQuestions);
                    break;
                case EnumSubject.综合:
                    m_CurrentSubjectQuestion = (m_ComprehensiveQuestions);
                    break;
                default:
                    Debug.LogError("中考只考语数外综合");
                    break;
            }
        }

        /// <summary>
        /// Clears the results and bookkeeping from any earlier run and destroys every bubble still
        /// under the fly root.
        /// </summary>
        private void ResetGame()
        {
            m_MissedQueations.Clear();
            m_WrongQueations.Clear();
            m_RightQuestions.Clear();
            ResetTimeDic.Clear();
            distractionBallDictionary.Clear();
            m_MemorySkillAddPointDic.Clear();
            skillCds.Clear();
            m_LastSubject = EnumSubject.None;
            CustomHelper.ClearChilds(m_FlyRootRectTransform.transform);
        }

        /// <summary>
        /// Runs one subject and then recursively awaits the next one, so the whole exam is a single
        /// awaited chain that ends in MiddleExamEndAsync.
        /// </summary>
        private async UniTask ExamSubject(EnumSubject subject, bool isTimeOut = false)
        {
            Debug.Log($"开始{CustomHelper.GetSubjectChineseStr(subject)}考试");
            m_CurrentSubjectRestTime = GetSubjectTime(subject);
            Debug.Log($"当前科目时间：{m_CurrentSubjectRestTime}");
            GetCurrentSubjectQuestions(subject);
            nowQuestionIndex = 0;
            var desc = "";
            // Every subject after the first opens with a dialog. It is built before any question
            // of the new subject loads, so m_CurrentQuestion still holds the last question of the
            // previous subject. The text therefore names the subject just finished, and
            // GetNextSubjectDesc names the one starting.
            if (subject != EnumSubject.中文)
            {
                isDialogShowing = true;
                desc = isTimeOut ? CoreMain.Loc.GS("[GameUIGroupLogic.time]") : "";
                DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Style999, EnumActivitiesType.None, EnumAnimType.Scale, 0, null)
                    .SetTitle(Constant.LocStr.ExamTip)
                    .AddText(string.Format(CoreMain.Loc.GS("[GameUIGroupLogic.subjectEndFormat]"),
                        CustomHelper.GetSubjectChineseStr(m_CurrentQuestion.Subject), desc, GetNextSubjectDesc()))
                    .AddOption(Constant.LocStr.AllReady, () => { isDialogShowing = false; }).Show(
                        EnumDialogPriorityType.High, null, EnumSfxAudio.Exam_MiddleAllReady);
                
                // Polls each frame until the dialog's option callback clears the flag.
                await UniTask.WaitUntil(() => !isDialogShowing);
            }
            
            m_SubjectNameTextMeshProUGUI.text = "考试科目：" + CustomHelper.GetSubjectChineseStr(subject);
            // Two awaited calls present the questions at index 0 and 1 in turn, because each call
            // advances nowQuestionIndex when it returns.
            await LoadGameAsync();
            await LoadGameAsync();
            CancelCountDown();
            // The chain runs 中文 → 数学 → 英语 → 综合 → end, and isTimeOut is passed through unchanged to
            // each later subject.
            switch (subject)
            {
                case EnumSubject.中文:
                    await ExamSubject(EnumSubject.数学, isTimeOut);
                    break;
                case EnumSubject.数学:
                    await ExamSubject(EnumSubject.英语, isTimeOut);
                    break;
                case EnumSubject.英语:
                    await ExamSubject(EnumSubject.综合, isTimeOut);
                    break;
                case EnumSubject.综合:
                    await MiddleExamEndAsync();
                    break;
            }
        }

        /// <summary>
        /// Shows one question, waits for the confirm tap, then runs the bubble round until the
        /// question's token is cancelled.
        /// </summary>
        private async UniTask LoadGameAsync()
        {
            CurrentQuestionToken = new CancellationTokenSource();
            // The list must hold more than nowQuestionIndex entries; with fewer than two questions
            // in a subject, the second call throws an index error.
            m_CurrentQuestion = m_CurrentSubjectQuestion[nowQuestionIndex];
            string subjectDesc = CustomHelper.GetSubjectChineseStr(m_CurrentQuestion.Subject);

            // 答题科目
            m_QuestionIndexLabelTextMeshProUGUI.text =
                string.Format(
                    CoreMain.Loc.GS("[GameUIGroupLogic.subjectQuestionIndexFormat]"),
                    subjectDesc, nowQuestionIndex + 1);
            
            // 答题科目在初始界面显示
            m_MidTitleTextMeshProUGUI.text = string.Format(
                CoreMain.Loc.GS("[GameUIGroupLogic.subjectQuestionIndexFormat]"),
                subjectDesc, nowQuestionIndex + 1);

            // 当前题目
            m_QuestionContentTextMeshProUGUI.text = m_CurrentQuestion.Content;
            // 当前题目需要在初始界面展示
            m_MidContentTextMeshProUGUI.text = m_CurrentQuestion.Content;


            answerBalls.Clear();
            // 在直接答题的时候点击无效
            SecondLife.Helper.UIComponetHelper.SetColorAlpha(m_TopRootImage, 160.0f / 255);
            // With raycastTarget on, the semi-transparent overlay swallows taps, so bubbles left
            // under it cannot be popped while the question card is shown.
            m_TopRootImage.raycastTarget = true;
            CancelCountDown();

            m_MidTipImage.gameObject.SetActive(true);

            // Blocks until the player presses the confirm button on the question card.
            await m_ConfirmQuestionButton.OnClickAsync();

            m_MidTipImage.gameObject.SetActive(false);
            SecondLife.Helper.UIComponetHelper.SetColorAlpha(m_TopRootImage, 0);
            m_TopRootImage.raycastTarget = false;

            // A local copy keeps this question's source for the calls below, even after a later
            // question replaces the field.
            var currentQuestionToken = CurrentQuestionToken;

           // 生成回答问题的气泡
            GenerateAnswerAsync(currentQuestionToken.Token);
            // 生成干扰气泡
            GenerateDistractionsAsync(currentQuestionToken.Token).Forget();
            
            // 等待回答界面的所有气泡都消失
            await UniTask.WaitUntil(() => answerInstances.Count == 0, cancellationToken: currentQuestionToken.Token)
                .SuppressCancellationThrow();

            // Runs only after all answer bubbles are gone or the token was cancelled, since the
            // cancellation exception is suppressed. It wipes the round before the index moves on.
            SwitchQueastionReset();
            nowQuestionIndex++;
        }

        /// <summary>
        /// Counts the subject's remaining time down once per second until the timer is cancelled,
        /// time reaches zero, or a pause begins.
        /// </summary>
        private async UniTaskVoid SubjectCountDown()
        {
            countDownCancel = new CancellationTokenSource();
            var isCancel = false;
            do
            {
                isCancel = await UniTask.Delay(TimeSpan.FromSeconds(1),cancellationToken:countDownCancel.Token).SuppressCancellationThrow();
                if (isCancel)
                {
                    break;
                }

                m_CurrentSubjectRestTime--;
                if (isTaskPausing)
                {
                    // Leaves without cancelling or nulling the source, so the timer is simply
                    // abandoned for that run.
                    return;
                }
            } while (m_CurrentSubjectRestTime > 0);

            // After reaching zero on its own, the timer cancels and nulls its own source so
            // CancelCountDown sees nothing left to stop.
            if (!isCancel)
            {
                CancelCountDown();
            }

        }

        /// <summary>
        /// Nulling the field after Cancel makes repeated calls harmless.
        /// </summary>
        private void CancelCountDown()
        {
            if (countDownCancel != null)
            {
                countDownCancel.Cancel();
                countDownCancel = null;
            }
        }

        /// <summary>
        /// Waits 150 ms, then spawns a wave of distraction bubbles every second until the question
        /// token is cancelled or a pause starts.
        /// </summary>
        private async UniTaskVoid GenerateDistractionsAsync(CancellationToken token)
        {
            var isCancel = await UniTask.Delay(150, cancellationToken: token).SuppressCancellationThrow();
            if (isCancel)
            {
                return;
            }

            do
            {
                // Each wave's size is drawn from the configured range. For example, a draw of 3
                // creates three bubbles, each with its own position, scale and tween.
                var numInRange = CustomHelper.RandomInRange(middleExamConfig.DistractionNumRange, true);
                for (int i = 0; i < numInRange; i++)
                {
                    DistractionBall ball = InstantiateDistractionBall();
                    SetRandomBornPos(ball.ballEntity.transform);
                    SetRandomScale(ball.ballEntity.transform);
                    var sequence = SetRandomAnim(ball);
                    // Add throws on a duplicate key, but each new GameObject makes the key unique.
                    distractionBallDictionary.Add(ball, sequence);
                    // Binds the tween to the question token so cancelling the question kills it.
                    sequence.ToUniTask(TweenCancelBehaviour.Kill, token);
                }
                // Returns true when the token was cancelled during the wait, which ends the loop.
                isCancel = await UniTask.Delay(1000, cancellationToken: token).SuppressCancellationThrow();
            } while (!isCancel && !isTaskPausing);
        }

        /// <summary>
        /// Creates one bubble per non-empty answer. Each bubble rises along its own timed path, and
        /// tapping removes it.
        /// </summary>
        private void GenerateAnswerAsync(CancellationToken token)
        {
            // The code treats answers[0] as the right answer throughout. Any bubble whose text
            // equals it, even a duplicate, counts as right.
            var answers = CustomHelper.GetRandomAnswers(m_CurrentQuestion.Answer,
                CustomHelper.RandomInRange(middleExamConfig.answerNumRange));
            Debug.Log($"当前题目：{m_CurrentQuestion.Content}\n当前题目答案数：{answers.Count}");
            // Draws one start position per answer, indexed by i alongside the answers list.
            var posList = CustomHelper.GetRandomSpecificNumElement(middleExamConfig.AnswerStarrPos, answers.Count);
            for (int i = 0; i < answers.Count; i++)
            {
                var answer = answers[i];
                // An empty answer still uses up its index, so its start position goes unused.
                if (!string.IsNullOrEmpty(answer))
                {
                    var instance = GameObject.Instantiate(m_MiddleExamAnswerItem, m_FlyRootRectTransform.transform);
                    // The drawn number picks both the background sprite name and, through
                    // GetAnswerTextColor, the text colour.
                    var randomType = App.Make<IFixedRandom>().Range(1,4);
                    instance.GetComponent<Image>().sprite = iconAtlas.GetSprite($"Img_MiddleAnswerBg{randomType}");
                    var text = instance.transform.Find("Text").GetComponent<TextMeshProUGUI>();
                    text.text = answer;
                    text.color = GetAnswerTextColor(randomType);
                    instance.GetComponent<RectTransform>().anchoredPosition = posList[i];
                    var speed = CustomHelper.RandomInRange(middleExamConfig.AnswerSpeed);
                    // Distance left to the top line (-241) divided by speed. For example, starting
                    // at y = -1000 with speed 200 gives (-241 + 1000) / 200 = 3.795 s, the
                    // duration DoUpAnim receives.
                    var time = ((-241) - instance.GetComponent<RectTransform>().anchoredPosition.y) / speed;
                    // The first bubble to complete its rise ends the question. It is coloured and
                    // recorded as right or wrong, everything freezes for 1.1 s, and then the
                    // question token is cancelled. The null check skips bubbles already destroyed
                    // by a tap.
                    var seq = DoUpAnim(instance.transform, time, -241, async () =>
                    {
                        if (instance != null)
                        {
                            instance.GetComponent<Image>().color = answer == answers[0] ? _answerRightColor : Color.red;
                            if (answer != answers[0])
                            {
                                AddWrongQuestion(m_CurrentQuestion);
                            }
                            else
                            {
                                AddRightQuestion(m_CurrentQuestion);
                            }

                            // Raising the pause flag first stops the distraction loop before
                            // StopAllAnim kills the tweens and removes tap handling.
                            isTaskPausing = true;
                            StopAllAnim();
                            await UniTask.Delay(1100);
                            isTaskPausing = false;
                            // Uses the field, which at this point still refers to this question's
                            // source, and releases the WaitUntil in LoadGameAsync.
                            CurrentQuestionToken.Cancel();
                        }
                    });
                    // Ties the rise tween to the question token so a cancelled question kills it.
                    seq.ToUniTask(TweenCancelBehaviour.Kill, token);
                    answersSequences.Add(seq);
                    answerInstances.Add(instance);
                    // A tap kills that bubble's tween and drops it from every tracking list before
                    // the effect plays. The GameObject itself is destroyed 0.4 s later.
                    instance.GetOrAddComponent<TapToDestroyTarget>().OnCustomDestroy = (obj) =>
                    {
                        answersSequences.Remove(seq);
                        seq.Kill();
                        // Find returns a default struct when nothing matches, and Remove then
                        // removes nothing.
                        answerBalls.Remove(answerBalls.Find((item) => item.ballEntity == instance));
                        answerInstances.Remove(instance);
                        // 答对音效
                        audioManager.Play(EnumExamAudio.MiddleAnswerRight);
                        PlayAnswerEffect(instance.gameObject, () =>
                        {
                            CustomHelper.MonoBridge.StartCoroutine(Delay(() =>
                            {
                                GameObject.Destroy(obj);
                            }, 0.4f));
                        });

                        // Tapping away every answer, the right one included, leaves nothing to
                        // land. The question is then recorded as missed and ends at once.
                        if (answerInstances.Count == 0)
                        {
                            Debug.Log("点了所有答案，跳过当前问题");
                            AddMissedQuestion(m_CurrentQuestion);
                            CurrentQuestionToken.Cancel();
                        }
                    };
                    // The right flag uses the same string comparison against answers[0] as the
                    // landing callback.
                    answerBalls.Add(new AnswerBall(answer == answers[0], instance, time));
                }
            }
        }

        /// <summary>
        /// Maps the random background index to a text colour; any value outside 1–4 falls back to
        /// the last colour.
        /// </summary>
        private Color GetAnswerTextColor(int index)
        {
            switch (index)
            {
                case 1:
                    return Constant.Color.MiddleExamBodySickColor;
                case 2:
                    return Constant.Color.MiddleExamLineOfSightColor;
                case 3:
                    return Constant.Color.MiddleExamExternalSituationColor;
                case 4:
                    return Constant.Color.MiddleExamRollWritingColor;
                default:
                    return Constant.Color.MiddleExamRollWritingColor;
            }
        }

        /// <summary>
        /// Only clears bookkeeping; the tweens are already killed, either through token
        /// cancellation or StopAllAnim.
        /// </summary>
        private void SwitchQueastionReset()
        {
            answersSequences.Clear();
            answerInstances.Clear();
            distractionBallDictionary.Clear();
            answerBalls.Clear();
            CustomHelper.ClearChilds(m_FlyRootRectTransform.transform);
        }

        /// <summary>
        /// Maps the player's subject attribute, read as 0–100, linearly onto the configured time
        /// range.
        /// </summary>
        private float GetSubjectTime(EnumSubject subject)
        {
            int subjectProperty = 0;
            switch (subject)
            {
                case EnumSubject.中文:
                    subjectProperty = LifePlayer.SelfPlayer.Chinese.Value;
                    break;
                case EnumSubject.数学:
                    subjectProperty = LifePlayer.SelfPlayer.Mathematics.Value;
                    break;
                case EnumSubject.英语:
                    subjectProperty = LifePlayer.SelfPlayer.English.Value;
                    break;
                case EnumSubject.综合:
                    subjectProperty = LifePlayer.SelfPlayer.Science.Value;
                    break;
                default:
                    Debug.LogError("中考只考语数外综合");
                    break;
            }

            var range = middleExamConfig.SubjectTimeRange;
            // For example, with a range of (10, 30) and an attribute of 50: 0.5 × 20 + 10 = 20.
            var val = subjectProperty * 1.0f / 100 * (range.y - range.x) + range.x;
            // 保证时间适量冗余给学生回答问题
            if ((val - range.x) <= 1.1f)
            {
                // For example, an attribute of 5 with range (10, 30) gives 11. Since 11 − 10 = 1 ≤
                // 1.1, the value is raised to 12.
                val = range.x + 2;
            }

            return val;
        }

        /// <summary>
        /// Coroutine that runs the callback once the given number of seconds has passed; it is
        /// started on the shared MonoBridge, not on this group.
        /// </summary>
        private IEnumerator Delay(System.Action callback, float time)
        {
            yield return new WaitForSeconds(time);
            callback?.Invoke();
        }

        /// <summary>
        /// Reads the subject of m_CurrentQuestion, so it names the subject that follows the last
        /// question shown; after 综合 it returns an empty string.
        /// </summary>
        private string GetNextSubjectDesc()
        {
            switch (m_CurrentQuestion.Subject)
            {
                case EnumSubject.中文:
                    return CoreMain.Loc.GS("[GameUIGroupLogic.mathExam]");
                case EnumSubject.数学:
                    return CoreMain.Loc.GS("[GameUIGroupLogic.englishExam]");
                case EnumSubject.英语:
                    return CoreMain.Loc.GS("[GameUIGroupLogic.comprehensiveExam]");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds one distraction bubble. A single random type drives its icon sprite, text colour,
        /// label (a random disturbance of that type) and burst particle colour.
        /// </summary>
        private DistractionBall InstantiateDistractionBall()
        {
            var ball = GameObject.Instantiate(m_MiddleExamDistractionItem,
                m_FlyRootRectTransform.transform);
            var type = CustomHelper.RandomEnum<EnumExamDisturbanceType>();
            var icon = ball.transform.Find("Icon").GetComponent<Image>();
            icon.sprite = iconAtlas.GetSprite($"Img_ExamGame_{type}");
            var effectColor = GetEffectColor(type);
            var text = ball.transform.Find("Text").GetComponent<TextMeshProUGUI>();
            text.color = effectColor;
            text.text = CustomHelper.GetRandomElement(m_ExamDatabase.GetDisturbancesByType(type)).Name;
            var particleSystemMainModule = ball.transform.Find("BubbleBoom/bubble")
                .GetComponent<ParticleSystem>().main;
            particleSystemMainModule.startColor = effectColor;
            return new DistractionBall(type, ball);
        }

        /// <summary>
        /// Any enum value without a case logs an error and falls back to the body colour.
        /// </summary>
        private Color GetEffectColor(EnumExamDisturbanceType type)
        {
            switch (type)
            {
                case EnumExamDisturbanceType.Body:
                    return Constant.Color.MiddleExamBodySickColor;
                case EnumExamDisturbanceType.External:
                    return Constant.Color.MiddleExamExternalSituationColor;
                case EnumExamDisturbanceType.LineOfSight:
                    return Constant.Color.MiddleExamLineOfSightColor;
                case EnumExamDisturbanceType.Text:
                    return Constant.Color.MiddleExamRollWritingColor;
                default:
                    Debug.LogError("拓展枚举");
                    return Constant.Color.MiddleExamBodySickColor;
            }
        }

        /// <summary>
        /// Each of these Add methods skips a question already in its list, so a question is counted
        /// at most once per outcome.
        /// </summary>
        private void AddMissedQuestion(Question question)
        {
            if (!m_MissedQueations.Contains(question))
            {
                m_MissedQueations.Add(question);
            }

            Debug.Log($"当前漏题数：{m_MissedQueations.Count}");
        }

        private void AddWrongQuestion(Question question)
        {
            if (!m_WrongQueations.Contains(question))
            {
                m_WrongQueations.Add(question);
            }

            Debug.Log($"当前错题数：{m_WrongQueations.Count}");
        }

        private void AddRightQuestion(Question question)
        {
            if (!m_RightQuestions.Contains(question))
            {
                m_RightQuestions.Add(question);
            }

            Debug.Log($"当前对题数：{m_RightQuestions.Count}");
        }

        /// <summary>
        /// Places the bubble at a random anchored position inside fixed bounds under the fly root.
        /// </summary>
        private void SetRandomBornPos(Transform ball)
        {
            ball.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                App.Make<IFixedRandom>().Range(-361, 424), App.Make<IFixedRandom>().Range(-1635, -563)); 
        }

        /// <summary>
        /// Uses one random factor on all three axes so the bubble scales uniformly.
        /// </summary>
        private void SetRandomScale(Transform ball)
        {
            var scaleInRange = CustomHelper.RandomInRange(middleExamConfig.DistractionStartScaleRange, true);
            ball.localScale = new Vector3(scaleInRange, scaleInRange, scaleInRange);
        }

        /// <summary>
        /// Picks one of two behaviours with even odds: rise for a random duration, or grow until it
        /// bursts. Either the tween's end or a tap plays the burst and destroys the bubble one
        /// second later.
        /// </summary>
        private Sequence SetRandomAnim(DistractionBall ball)
        {
            Sequence seq;
            if (App.Make<IFixedRandom>().Range(0, 100) < 50)
            {
                seq = DoUpAnim(ball.ballEntity.transform, CustomHelper.RandomInRange(middleExamConfig.DistractionUpSpeed, true), -180,
                    (seqIn) =>
                    {
                        PlayBubbleSfx();
                        seqIn.Kill();
                        PlayBoomEffect(ball.ballEntity, () => { CustomHelper.MonoBridge.StartCoroutine(Delay(() => { DestroyDistractionBall(ball); }, 1)); });
                    });
                // The tap handler captures seq after assignment, so it always kills this bubble's
                // own tween.
                ball.ballEntity.GetOrAddComponent<TapToDestroyTarget>().OnCustomDestroy = (obj) =>
                {
                    PlayBubbleSfx();
                    seq.Kill();
                    PlayBoomEffect(ball.ballEntity, () => { CustomHelper.MonoBridge.StartCoroutine(Delay(() => { DestroyDistractionBall(ball); }, 1)); });
                };
            }
            else
            {
                seq = DoScale(ball.ballEntity.transform,
                    (seqIn) =>
                    {
                        PlayBubbleSfx();
                        seqIn.Kill();
                        PlayBoomEffect(ball.ballEntity, () => { CustomHelper.MonoBridge.StartCoroutine(Delay(() => { DestroyDistractionBall(ball); }, 1)); });
                    });
                ball.ballEntity.GetOrAddComponent<TapToDestroyTarget>().OnCustomDestroy = (obj) =>
                {
                    PlayBubbleSfx();
                    seq.Kill();
                    PlayBoomEffect(ball.ballEntity, () => { CustomHelper.MonoBridge.StartCoroutine(Delay(() => { DestroyDistractionBall(ball); }, 1)); });
                };
            }

            return seq;
        }

        /// <summary>
        /// Hides the bubble's visuals and shows its burst child; the action runs immediately, not
        /// after the effect ends.
        /// </summary>
        private void PlayBoomEffect(GameObject ball, System.Action action)
        {
            ball.GetComponent<Image>().enabled = false;
            ball.transform.Find("red").gameObject.SetActive(false);
            ball.transform.Find("orange").gameObject.SetActive(false);
            ball.transform.Find("Icon").gameObject.SetActive(false);
            ball.transform.Find("Text").gameObject.SetActive(false);
            ball.transform.Find("BubbleBoom").gameObject.SetActive(true);
            action?.Invoke();
        }

        /// <summary>
        /// Swaps the answer bubble's image and text for its cloud child, then runs the action
        /// immediately.
        /// </summary>
        private void PlayAnswerEffect(GameObject answer, System.Action action)
        {
            answer.GetComponent<Image>().enabled = false;
            answer.transform.Find("Text").gameObject.SetActive(false);
            answer.transform.Find("Cloud").gameObject.SetActive(true);
            action?.Invoke();
        }

        /// <summary>
        /// Turns per-subject right counts into grades, reports them, and then shows the result
        /// dialogs, history record and events in that order.
        /// </summary>
        private async UniTask MiddleExamEndAsync()
        {
            int extraTime = 0;
            foreach (var time in ResetTimeDic)
            {
                extraTime += (int)Math.Floor(time.Value - 1);
            }

            var maxScore = 100;
            var player = LifePlayer.SelfPlayer;
            // Each subject grade combines the player's attribute for that subject with how many of
            // that subject's questions ended right, out of 100.
            var chineseGrade =
                AlgorithmHelper.CalMiddleExamScore(player.Chinese.Value,
                    m_RightQuestions.FindAll((item) => item.Subject == EnumSubject.中文).Count, maxScore);

            var mathGrade =
                AlgorithmHelper.CalMiddleExamScore(player.Mathematics.Value,
                    m_RightQuestions.FindAll((item) => item.Subject == EnumSubject.数学).Count, maxScore);
            
            var englishGrade = AlgorithmHelper.CalMiddleExamScore(player.English.Value,
                m_RightQuestions.FindAll((item) => item.Subject == EnumSubject.英语).Count, maxScore);

            var sicenceGrade =
                AlgorithmHelper.CalMiddleExamScore(player.Science.Value,
                    m_RightQuestions.FindAll((item) => item.Subject == EnumSubject.综合).Count, maxScore);

            // The physics grade comes from the physical value together with 75 % of health,
            // truncated to int (health 90 gives 67), and 100.
            var physicsGrade = CustomHelper.ValueLimit(player.Physical.Value, (int)(player.Health.Value * 0.75f), 100);

            // Results are submitted before any dialog, so they are stored even while the dialog
            // below waits.
            SecondLife.Exam.ExamCenter.MiddleExamResult(chineseGrade, mathGrade, englishGrade, sicenceGrade, physicsGrade);

            isDialogShowing = true;
            DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Style999, EnumActivitiesType.None, EnumAnimType.Scale, 0, null)
                .SetTitle(CoreMain.Loc.GS("[GameUIGroupLogic.MiddleExam]"))
                .AddText(CoreMain.Loc.GS("[GameUIGroupLogic.middleExamAllEnd]"))
                .AddOption(Constant.LocStr.OK, () => { isDialogShowing = false; }).Show(
                    EnumDialogPriorityType.High, null, EnumSfxAudio.Exam_MiddleAllReady);
            
            // Closing all UI before this dialog is dismissed would tear down the panel mid-flow,
            // so the code waits first.
            await UniTask.WaitUntil(() => !isDialogShowing);

            CoreHotFix.UI.CloseAll();
            CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);
            
            var totalScore = chineseGrade + mathGrade + englishGrade + sicenceGrade + physicsGrade;
            
            // 放成绩单音效
            audioManager.Play(EnumExamAudio.MiddleShowGrade);
            audioManager.PlayBGMusic(false);
            // OnGradeShowEnd runs when this grade dialog is destroyed.
            DialogFactory.Dialog(EnumDialogType.Result, EnumDialogStyle.Style999, EnumActivitiesType.None, EnumAnimType.Scale, 0, null)
                .SetTitle(CoreMain.Loc.GS("[GameUIGroupLogic.showGrade]"))
                .AddExamGradeItemText(
                    string.Format(CoreMain.Loc.GS("[ExamGrade.Junior1]"),
                        chineseGrade, mathGrade, englishGrade, sicenceGrade, physicsGrade),
                    string.Format(CoreMain.Loc.GS("[ExamGrade.Junior2]"),
                        $"<size=60>{totalScore}</size>"), true)
                .Show(EnumDialogPriorityType.High, null, EnumSfxAudio.Exam_MiddleAllReady).SetCustomAcitonOnDialogDestroy(OnGradeShowEnd);

            var desc = string.Format(CoreMain.Loc.GS("[GameUIGroupLogic.middleExamEndHistoryRecFormat]"),
                chineseGrade, mathGrade, englishGrade, sicenceGrade, physicsGrade, totalScore);
            // The total score is stored as the record's extra string.
            Life.CurrentLife.HistoryRecordAdd(desc, EnumDecsribeStyle.Action, EnumStickersUse.Year_8, totalScore.ToString());
            // 美术班触发
            App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.HideMiddleExam);
            
            // 死亡遗容触发
            App.Make<IEventDispatcher>().Raise(PhotoHelper.TakeDeathReviewPhotoEvent, new ReviewUserData(EnumDeathReviewPoint.MiddleExamEnd, totalScore.ToString(), ""));
            Life.CurrentLife.TriggerBehavior(Constant.LocStr.ChooseToBeArtStudent);
        }

        /// <summary>
        /// Called when the grade dialog is destroyed.
        /// </summary>
        private void OnGradeShowEnd()
        {
            LifePlayer.ShowMidHighExamNumOne(LifePlayer.SelfPlayer, true);
        }

        /// <summary>
        /// Moves the target linearly on Y from its current anchored position to mudi over time
        /// seconds, then invokes the callback; X stays fixed.
        /// </summary>
        public Sequence DoUpAnim(Transform target, float time, float mudi, System.Action acllback = null)
        {
            RectTransform rectTrans = target.GetComponent<RectTransform>();
            Vector2 anchorPos = rectTrans.anchoredPosition;
            Sequence seq = DOTween.Sequence();
            seq.Append(DOTween.To(value =>
            {
                rectTrans.anchoredPosition = new Vector2(anchorPos.x, value);
            }, anchorPos.y, mudi, time).SetEase(Ease.Linear));
            seq.AppendCallback(() =>
            {
                acllback?.Invoke();
            });
            return seq;
        }

        /// <summary>
        /// Same rise, but passes the sequence to the callback so it can kill itself.
        /// </summary>
        public Sequence DoUpAnim(Transform target, float time, float mudi, System.Action<Sequence> acllback = null)
        {
            RectTransform rectTrans = target.GetComponent<RectTransform>();
            Vector2 anchorPos = rectTrans.anchoredPosition;
            Sequence seq = DOTween.Sequence();
            seq.Append(DOTween.To(value =>
            {
                rectTrans.anchoredPosition = new Vector2(anchorPos.x, value);
            }, anchorPos.y, mudi, time).SetEase(Ease.Linear));
            seq.AppendCallback(() =>
            {
                acllback?.Invoke(seq);
            });
            return seq;
        }

        /// <summary>
        /// Grows the target uniformly from its current X scale to 3 over one second, then invokes
        /// the callback.
        /// </summary>
        public Sequence DoScale(Transform target, System.Action acllback = null)
        {
            Sequence seq = DOTween.Sequence();
            seq.Append(DOTween.To(value =>
                {
                    target.localScale = new Vector3(value, value, value);
                }, target.localScale.x,3, 1)
                .SetEase(Ease.Linear));
            seq.AppendCallback(() =>
            {
                acllback?.Invoke();
            });
            return seq;
        }

        /// <summary>
        /// Grows the target to the configured burst scale over a random duration. The orange and
        /// red children act as a warning that shows progress.
        /// </summary>
        public Sequence DoScale(Transform target, System.Action<Sequence> acllback = null)
        {
            var orange = target.transform.Find("orange").gameObject;
            var red = target.transform.Find("red").gameObject;

            Sequence seq = DOTween.Sequence();
            var val = middleExamConfig.DistractionExploreScale;
            var tim = CustomHelper.RandomInRange(middleExamConfig.DistractionExploreDuration, true);
            seq.Append(DOTween.To(value =>
                {
                    target.localScale = new Vector3(value, value, value);
                    // For example, at scale 1.2 only orange is shown, at 1.5 only red, and below 1
                    // neither.
                    orange.SetActive(value >= 1 && value < 1.3f);
                    red.SetActive(value >= 1.3f);
                }, target.localScale.x, val, tim)
                .SetEase(Ease.Linear));
            seq.AppendCallback(() =>
            {
                acllback?.Invoke(seq);
            });
            return seq;
        }


        /// <summary>
        /// Kills every running tween and removes tap handling from all bubbles, so nothing moves or
        /// can be tapped during the pause after an answer lands.
        /// </summary>
        private void StopAllAnim()
        {
            StopSequces(answersSequences);
            StopAnim(distractionBallDictionary.Values.ToList());
            foreach (var item in answerInstances)
            {
                item.RemoveComponent<TapToDestroyTarget>();
            }

            foreach (var item in distractionBallDictionary.Keys.ToList())
            {
                item.ballEntity.RemoveComponent<TapToDestroyTarget>();
            }
        }

        /// <summary>
        /// Kills the tweens without clearing anything; callers pass a copy.
        /// </summary>
        private void StopAnim(List<Sequence> seqs)
        {
            foreach (var seq in seqs)
            {
                seq.Kill();
            }
        }

        /// <summary>
        /// Kills each tween and then clears the list.
        /// </summary>
        private void StopSequces(List<Sequence> sequences)
        {
            if (sequences.Count > 0)
            {
                for (int i = 0; i < sequences.Count; i++)
                {
                    sequences[i].Kill();
                }

                sequences.Clear();
            }
        }

        /// <summary>
        /// The key check keeps the delayed destroy from acting twice, and it also makes the call do
        /// nothing once SwitchQueastionReset has already cleared the dictionary.
        /// </summary>
        private void DestroyDistractionBall(DistractionBall ball)
        {
            if (distractionBallDictionary.ContainsKey(ball))
            {
                distractionBallDictionary[ball].Kill();
                distractionBallDictionary.Remove(ball);
                GameObject.Destroy(ball.ballEntity);
            }
        }

        /// <summary>
        /// Plays one of three burst sounds chosen at random.
        /// </summary>
        private void PlayBubbleSfx()
        {
            var list = new List<EnumExamAudio>()
            {
                EnumExamAudio.MiddleBubbleBomb0, EnumExamAudio.MiddleBubbleBomb1, EnumExamAudio.MiddleBubbleBomb2
            };

            audioManager.Play(list.GetRandomElement());
        }

        /// <summary>
        /// Binds serialized references by child path. A missing path makes Find return null, and
        /// the following GetComponent then throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_FlyRootRectTransform = Transform.Find("FlyRoot").GetComponent<RectTransform>();
            m_SubjectNameTextMeshProUGUI = Transform.Find("Bottom/SubjectName").GetComponent<TextMeshProUGUI>();
            m_TopRootImage = Transform.Find("TopRoot").GetComponent<Image>();
            m_QuestionIndexLabelTextMeshProUGUI = Transform.Find("TopRoot/QuestinRoot/QuestionIndexLabel").GetComponent<TextMeshProUGUI>();
            m_QuestionContentTextMeshProUGUI = Transform.Find("TopRoot/QuestinRoot/QuestionContent").GetComponent<TextMeshProUGUI>();
            m_MidTipImage = Transform.Find("TopRoot/QuestinRoot/MidTip").GetComponent<Image>();
            m_MidTitleTextMeshProUGUI = Transform.Find("TopRoot/QuestinRoot/MidTip/MidTitle").GetComponent<TextMeshProUGUI>();
            m_MidContentTextMeshProUGUI = Transform.Find("TopRoot/QuestinRoot/MidTip/MidContent").GetComponent<TextMeshProUGUI>();
            m_ConfirmQuestionButton = Transform.Find("TopRoot/QuestinRoot/MidTip/ConfirmQuestion").GetComponent<Button>();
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
        /// Stores the owning panel.
        /// </summary>
        public virtual void BindParent(MiddleExamPanel parent)
        {
            m_Parent = parent;
        }

    }
}
