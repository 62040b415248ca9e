/*
 * Runs a live-broadcast style quiz mini-game in a UI panel: six generated stranger contestants and
 * the player's own model appear as video tiles, a ready stage plays fake broadcast effects, and a
 * question loop raises the bonus until the player fails, cashes out at a checkpoint or wins the
 * final question. OnInit binds the buttons and caches databases and prefabs, which OnOpen then
 * uses to pick an advertising theme, load the NPC models and start the ambient loops. The game
 * starts only when both the NPC ready tasks and the player's ready click have finished; whichever
 * finishes second calls StartGame. Each question then races the player's answer, the NPC
 * simulation and an optional countdown, and the flags selfAnswerred, allNpcHadAnserred and
 * curIsReLifeProcedure decide when QuestionEnd runs and which outcome it picks. The ambient loops,
 * barrages, NPC simulation and countdown each hold a CancellationTokenSource that StopAllAnim
 * cancels when the panel closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDeathReview;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifeQuestion;
using SecondLife.Game.LifeSuperBrain;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using UnityEngine.U2D;
using UnityExtension;
using WingjoyEventSource.Runtime.API;
using WingjoyUtility.Runtime;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using RectTransform = UnityEngine.RectTransform;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Color32 = UnityEngine.Color32;

namespace HotFixUIForm
{
     [UIPrefabName(Name = "SuperBrainPanel")]
     public class SuperBrainPanel : UIFormBase
     {
     /// <summary>
     /// Every serialized reference in this block is reassigned in InstallField from fixed child
     /// paths, so the prefab hierarchy, not inspector wiring, decides what each one points to.
     /// </summary>
     [SerializeField] private RectTransform m_TopPlateRectTransform = null;     
     [SerializeField] private RectTransform m_GreenLightRectTransform = null;     
     [SerializeField] private TextMeshProUGUI m_OnlineNumTextMeshProUGUI = null;     
     [SerializeField] private TextMeshProUGUI m_LiveTitleTemplateTextMeshProUGUI = null;     
     [SerializeField] private RectTransform m_TitleAnimRootRectTransform = null;     
     /// <summary>
     /// Receives the player's small-head camera render, set up in InitSelfUI.
     /// </summary>
     [SerializeField] private RawImage m_SelfRawRawImage = null;     
     [SerializeField] private RectTransform m_SelfReadyLightRectTransform = null;     
     [SerializeField] private TextMeshProUGUI m_SignLabelTextMeshProUGUI = null;     
     [SerializeField] private RectTransform m_BarrageAreaRectTransform = null;     
     [SerializeField] private RectTransform m_ReadyStageRectTransform = null;     
     [SerializeField] private TextMeshProUGUI m_EndorsementsTextMeshProUGUI = null;     
     [SerializeField] private TextMeshProUGUI m_BroadCastTextMeshProUGUI = null;     
     [SerializeField] private Button m_ReadyBtnButton = null;     
     [SerializeField] private TextMeshProUGUI m_ReadyLabelTextMeshProUGUI = null;     
     [SerializeField] private RectTransform m_GameStageRectTransform = null;     
     [SerializeField] private Image m_TimerFillImage = null;     
     [SerializeField] private TextMeshProUGUI m_TimerLabelTextMeshProUGUI = null;     
     [SerializeField] private TextMeshProUGUI m_BonusContentTextMeshProUGUI = null;     
     [SerializeField] private TextMeshProUGUI m_QuestionContentTextMeshProUGUI = null;     
     /// <summary>
     /// Parent of the instantiated answer buttons; the local DeleteWrongAnswer in SetQuestionUI
     /// picks a button by child index, so child order must match the shuffled answer order.
     /// </summary>
     [SerializeField] private RectTransform m_AnserRootRectTransform = null;     
     /// <summary>
     /// Turned on at StartGame and again for each question below index 14; hidden as soon as the
     /// player answers, clicks it, or the question ends.
     /// </summary>
     [SerializeField] private Button m_AdRefreshButton = null;     
     [SerializeField] private Button m_ReturnButton = null;     
     /// <summary>
     /// Effects root switched on only when the final question is won, in WinChamp.
     /// </summary>
     [SerializeField] private Transform m_BoomFXsTransform = null;     

        #region 参数定义

        #endregion

        #region 注入参数

        #endregion

        #region 注入参数属性
        
        #endregion

        #region 子UI
        
        #endregion


        #region 字段定义

        //数据库
        
        private SuperBrainDatabase superBrainDatabase;
        
        /// <summary>
        /// Supplies SuperBrainRule.BarrageBornPos, the anchored positions a barrage item may start
        /// from.
        /// </summary>
        private NumericalDatabase numericalDatabase;
        
        /// <summary>
        /// Source of the question list, fetched again in each StartGame.
        /// </summary>
        private QuestionDatabase questionDatabase;

        /// <summary>
        /// Holds the barrage background sprites, picked by a random numeric suffix in SpwanBarrage.
        /// </summary>
        private SpriteAtlas iconAtlas;
        
        /// <summary>
        /// Prefab for one scrolling barrage; SpwanBarrage expects a child named Content with a
        /// TextMeshProUGUI and an Image on the root.
        /// </summary>
        private GameObject barrageItem;
        
        /// <summary>
        /// Prefab for one answer option; SetQuestionUI expects a child named Label with a
        /// TextMeshProUGUI and a Button on the root.
        /// </summary>
        private GameObject answerItem;
        
        //UI动效数据
        
        private SuperBrainAdvertising advertisingData;

        /// <summary>
        /// Stops the looping title ticker; created in OnOpen and cancelled in StopAllAnim.
        /// </summary>
        private CancellationTokenSource advertisingAnimCts;
        
        /// <summary>
        /// Stops the fake online-count loop started in OnOpen.
        /// </summary>
        private CancellationTokenSource onLineNumCts;
        
        /// <summary>
        /// Stops the blinking green light started in OnOpen.
        /// </summary>
        private CancellationTokenSource greenLightCts;
        
        /// <summary>
        /// One source per live barrage item, added when it spawns and removed when its tween
        /// completes, so StopBarrageListAnim can stop items that outlive the loop that spawned
        /// them.
        /// </summary>
        private readonly List<CancellationTokenSource> barrageCancellationTokenSources = new();
        
        /// <summary>
        /// Ready-stage barrage loop; the loop cancels this itself after its three rounds, and
        /// StartGame cancels it again.
        /// </summary>
        private CancellationTokenSource readyStagebarrageCts;
        
        private CancellationTokenSource npcPrepareCts;
        
        /// <summary>
        /// Game-stage barrage loop, created in StartGame; StopGameBarrageAnim also stops every item
        /// still flying.
        /// </summary>
        private CancellationTokenSource gameBarrageCts;
        
        /// <summary>
        /// Replaced at every question by StartGameProcedure; cancelling it aborts the NPC answer
        /// delays, so NpcSimulate never sets allNpcHadAnserred or calls QuestionEnd for that
        /// question.
        /// </summary>
        private CancellationTokenSource npcSimulateCts;
        
        /// <summary>
        /// Owned by StartCountDown, which cancels any previous source before creating a new one, so
        /// at most one countdown loop drives the timer label.
        /// </summary>
        private CancellationTokenSource countDownCts;
        
        //Npc数据
        
        private List<SpecificStrangerData> allNpcCompetitor;

        /// <summary>
        /// Wraps one NPC contestant's video tile and 3D model, switching the tile between waiting,
        /// ready, answering, left and eliminated looks and rolling that NPC's answer for each
        /// question.
        /// </summary>
        private class NpcUI
        {
                    /// <summary>
                    /// The data the stranger model was loaded from; it is also what
                    /// ModelFactory.RemoveStrangerModel is given to drop that model.
                    /// </summary>
                    public SpecificStrangerData OriginData;
                    private ModelData modelData;             
                    private RawImage headRaw;             
                    private Transform leaveState;             
                    private Transform eliminateState;             
                    private TextMeshProUGUI signText;             
                    private Transform readyState;             
                    private Transform answerRight;             
                    
                    /// <summary>
                    /// Set once the NPC leaves or is eliminated; such NPCs are skipped by the
                    /// answer simulation, the per-question reset, the checkpoint leave roll and
                    /// OnClose's model removal, since Leave and Eliminate already removed the
                    /// model.
                    /// </summary>
                    public bool skipSimulate;
                    
                    /// <summary>
                    /// Percent chance of leaving at a checkpoint; it starts at 0 and is recomputed
                    /// from the question index in every SimulateAnser.
                    /// </summary>
                    public int LeaveRate;//离开概率
                    
                    /// <summary>
                    /// Resolved from the App container on each access rather than cached.
                    /// </summary>
                    private IFixedRandom fixedRandom => App.Make<IFixedRandom>(); 

                    public NpcUI(SpecificStrangerData data, ModelData model, RawImage raw, Transform leave, Transform eliminate, TextMeshProUGUI sign, Transform readyLight, Transform rightTransform)
                    {
                        this.OriginData = data;
                        this.modelData = model;
                        this.headRaw = raw;
                        this.leaveState = leave;
                        this.readyState = readyLight;
                        this.eliminateState = eliminate;
                        this.signText = sign;
                        this.skipSimulate = false;
                        this.LeaveRate = 0;
                        this.answerRight = rightTransform;
                    }

                    public void ShowLabel(string str)
                    {
                        signText.text = str;
                    }

                    /// <summary>
                    /// Shows the left look and removes the model but keeps the current sign text,
                    /// so the last bonus shown on that tile stays visible.
                    /// </summary>
                    public void Leave()
                    {
                        leaveState.gameObject.SetActive(true);
                        eliminateState.gameObject.SetActive(false);
                        this.headRaw.gameObject.SetActive(false);
                        ModelFactory.RemoveStrangerModel(this.OriginData);
                        this.skipSimulate = true;
                    }

                    /// <summary>
                    /// Outcome of a wrong NPC answer: eliminated look, model removed, sign reset to
                    /// the zero-bonus text, and the NPC excluded from later questions.
                    /// </summary>
                    void Eliminate()
                    {
                        leaveState.gameObject.SetActive(false);
                        eliminateState.gameObject.SetActive(true);
                        this.headRaw.gameObject.SetActive(false);
                        ModelFactory.RemoveStrangerModel(this.OriginData);
                        this.ShowLabel(CoreMain.Loc.GS("[SuperBrain.ZeroBonus]"));
                        this.skipSimulate = true;
                    }

                    /// <summary>
                    /// Waits a random 1 to 3 seconds of delta time before lighting up, so the six
                    /// NPCs become ready at staggered moments; it takes no cancellation token.
                    /// </summary>
                    public async UniTask Ready()
                    {
                        await UniTask.Delay(TimeSpan.FromSeconds(fixedRandom.Range(1f, 3f, true)), DelayType.DeltaTime);
                        this.ShowLabel(CoreMain.Loc.GS("[SuperBrain.HadReady]"));
                        this.readyState.gameObject.SetActive(true);
                    }

                    public void InGameState()
                    {
                        this.readyState.gameObject.SetActive(false);
                        this.ShowLabel(CoreMain.Loc.GS("[SuperBrain.ZeroBonus]"));
                    }

                    public void ShowRightState(bool show)
                    {
                        this.answerRight.gameObject.SetActive(show);
                    }

                    /// <summary>
                    /// Waits 5 to 10 seconds, then rolls a correct answer with a chance that drops
                    /// two points per question: index 0 gives 98, index 5 gives 88, index 14 gives
                    /// 70.
                    /// </summary>
                    public async UniTask SimulateAnser(int curQuesIndex, long bonus, CancellationToken token)
                    {
                        await UniTask.Delay(TimeSpan.FromSeconds(fixedRandom.Range(5, 10, true)), DelayType.DeltaTime, cancellationToken: token);
                        float percent = 96 - 2 * (curQuesIndex - 1);//随着题号越来越大，预期越来越难回答正确
                        // (idx+1)/15 raised to 2.5 is scaled to a percentage. At index 7 it is
                        // 20, and at index 14 it is exactly 100.
                        LeaveRate =  (int)(math.pow((curQuesIndex + 1) / 15.0, 2.5) * 100);
                        // SatisfyProbility receives the percentage; a right answer plays the agree
                        // animation and shows the bonus in yuan with the right mark, and a wrong
                        // one eliminates the NPC.
                        bool right = CustomHelper.SatisfyProbility(percent, false);
                        if (right)
                        {
                            modelData.PlayAnim(EnumModelMotion.Anim_Agree, AnimPlayMode.Loop);
                            modelData.PlayModelEmotion(EnumModelEmotionType.HAPPY, EnumModelEmotionType.THINK);
                            this.ShowLabel($"{bonus}元");
                            this.ShowRightState(true);
                        }
                        else
                        {
                            this.Eliminate();
                        }
                    }
        }
        
        /// <summary>
        /// Built in NpcPrepareProcedure in the same order as allNpcCompetitor, competitor i using
        /// tile NpcVideoRoot i+1.
        /// </summary>
        private List<NpcUI> allNpcUI = new List<NpcUI>();

        /// <summary>
        /// Set by NpcPrepareProcedure after every NPC's Ready task finishes; OnReadyClick checks it
        /// to decide whether to start at once.
        /// </summary>
        private bool allNpcReady;

        /// <summary>
        /// Set by OnReadyClick; NpcPrepareProcedure checks it so that whichever side finishes
        /// second starts the game exactly once.
        /// </summary>
        private bool selfReady;

        /// <summary>
        /// The player's UI model, animated on each question and on a correct answer.
        /// </summary>
        private ModelData selfModelData;
        
        //题目数据
        
        private List<Question> allQuestions;

        /// <summary>
        /// Zero-based; 0 to 4 run without a timer and have no bonus, 5 to 14 are timed, and 14 is
        /// the final question.
        /// </summary>
        private int currentQuestionIndex;
        
        /// <summary>
        /// Keyed by the 1-based question number from 6 to 15, so lookups add 1 to
        /// currentQuestionIndex.
        /// </summary>
        private Dictionary<int, long> bonusList;//奖金

        /// <summary>
        /// Set by NpcSimulate once every remaining NPC has answered; ContinueGame waits on it
        /// before ending the question.
        /// </summary>
        private bool allNpcHadAnserred;

        /// <summary>
        /// True once the player has confirmed an answer; cleared again while the revive offer is
        /// open so a pending ad does not count as an answer.
        /// </summary>
        private bool selfAnswerred;

        /// <summary>
        /// Result of the player's last confirmed answer for the current question.
        /// </summary>
        private bool selfCurQuesRight;
        
        /// <summary>
        /// One revive per match: reset in StartGame and set after a rewarded ad, after which a
        /// wrong answer goes straight to GameOver.
        /// </summary>
        private bool reLife;
        
        /// <summary>
        /// Marks the current question as passed through a revive, so NpcSimulate and QuestionEnd
        /// treat it like a correct answer; cleared at each new question.
        /// </summary>
        private bool curIsReLifeProcedure;

        /// <summary>
        /// Removes one wrong option of the current question; set in SetQuestionUI and nulled after
        /// use so it runs at most once per question.
        /// </summary>
        private Action deleteWrongAnswerCB;
        
        //计时
        
        private bool reduceSwitchTime;
        
        /// <summary>
        /// Seconds left on the current question; counted down in StartCountDown and reduced by
        /// OnSwitchApp.
        /// </summary>
        private int curQuestionTime;

        /// <summary>
        /// Resolved from the App container on each access.
        /// </summary>
        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();

        #endregion

        #region 生命周期方法

        /// <summary>
        /// Each lookup is Transform.Find on a fixed path; if the prefab hierarchy changes, Find
        /// returns null and the chained GetComponent call throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_TopPlateRectTransform = Transform.Find("TopPlate").GetComponent<RectTransform>();
            m_GreenLightRectTransform = Transform.Find("TopPlate/Intro/GreenLight").GetComponent<RectTransform>();
            m_OnlineNumTextMeshProUGUI = Transform.Find("TopPlate/Intro/OnlineNum").GetComponent<TextMeshProUGUI>();
            m_LiveTitleTemplateTextMeshProUGUI = Transform.Find("TopPlate/Intro/LiveTitleTemplate").GetComponent<TextMeshProUGUI>();
            m_TitleAnimRootRectTransform = Transform.Find("TopPlate/Intro/TitleAnimRoot").GetComponent<RectTransform>();
            m_SelfRawRawImage = Transform.Find("TopPlate/SelfVideoRoot/SelfRaw").GetComponent<RawImage>();
            m_SelfReadyLightRectTransform = Transform.Find("TopPlate/SelfVideoRoot/SelfReadyLight").GetComponent<RectTransform>();
            m_SignLabelTextMeshProUGUI = Transform.Find("TopPlate/SelfVideoRoot/Sign/SignLabel").GetComponent<TextMeshProUGUI>();
            m_BarrageAreaRectTransform = Transform.Find("TopPlate/BarrageArea").GetComponent<RectTransform>();
            m_ReadyStageRectTransform = Transform.Find("AnswerPlate/ReadyStage").GetComponent<RectTransform>();
            m_EndorsementsTextMeshProUGUI = Transform.Find("AnswerPlate/ReadyStage/Endorsements").GetComponent<TextMeshProUGUI>();
            m_BroadCastTextMeshProUGUI = Transform.Find("AnswerPlate/ReadyStage/BroadCast").GetComponent<TextMeshProUGUI>();
            m_ReadyBtnButton = Transform.Find("AnswerPlate/ReadyStage/ReadyBtn").GetComponent<Button>();
            m_ReadyLabelTextMeshProUGUI = Transform.Find("AnswerPlate/ReadyStage/ReadyBtn/ReadyLabel").GetComponent<TextMeshProUGUI>();
            m_GameStageRectTransform = Transform.Find("AnswerPlate/GameStage").GetComponent<RectTransform>();
            m_TimerFillImage = Transform.Find("AnswerPlate/GameStage/TimerFill").GetComponent<Image>();
            m_TimerLabelTextMeshProUGUI = Transform.Find("AnswerPlate/GameStage/TimerFill/TimerBg/TimerLabel").GetComponent<TextMeshProUGUI>();
            m_BonusContentTextMeshProUGUI = Transform.Find("AnswerPlate/GameStage/BonusContent").GetComponent<TextMeshProUGUI>();
            m_QuestionContentTextMeshProUGUI = Transform.Find("AnswerPlate/GameStage/QuestionContent").GetComponent<TextMeshProUGUI>();
            m_AnserRootRectTransform = Transform.Find("AnswerPlate/GameStage/AnserRoot").GetComponent<RectTransform>();
            m_AdRefreshButton = Transform.Find("AdRefresh").GetComponent<Button>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
            m_BoomFXsTransform = Transform.Find("BoomFXs").GetComponent<UnityEngine.Transform>();
        }

        public override void InitSubUIGroup(System.Object userData)
        {
            base.InitSubUIGroup(userData);
        }

        public override void UpdateSubUIGroup() => base.UpdateSubUIGroup();

        public override void OpenSubUIGroup(System.Object userData) => base.OpenSubUIGroup(userData);

        public override void DisposeSubUIGroup() => base.DisposeSubUIGroup();

        public override void OnInit(System.Object userData)
        {
            // Buttons are bound and data cached once here, before OnOpen reads superBrainDatabase,
            // numericalDatabase and the prefabs.
            base.OnInit(userData);
            BindBtns();
            ConfirmData();
        }

        /// <summary>
        /// The steps are ordered: the advertising theme must exist before the ticker and barrage
        /// loops read it, and the NPC models must be loaded before NpcPrepareProcedure asks for
        /// their UI models.
        /// </summary>
        public override async void OnOpen(System.Object userData)
        {
            base.OnOpen(userData);
            advertisingData = CustomHelper.GetRandomElement(superBrainDatabase.Advertisings, null, false);
            // The fade-in awaits GenerateNPC, so the panel finishes appearing only after all six
            // stranger models have loaded.
            await UIAnim.ShowFade(GameObject, GenerateNPC());
            App.Make<AudioManager>().Play(EnumSuperBrainAudio.BGMusic);
            advertisingAnimCts = new CancellationTokenSource();
            StartAdvertisingAnim(advertisingAnimCts.Token).Forget();
            onLineNumCts = new CancellationTokenSource();
            StartFakeOnlineNumAnim(onLineNumCts.Token).Forget();
            greenLightCts = new CancellationTokenSource();
            StartGreenLightAnim(greenLightCts.Token).Forget();
            this.readyStagebarrageCts = new CancellationTokenSource();
            StartReadyStageBarrageAnim(this.readyStagebarrageCts.Token).Forget();
            // The player's tile is set up before the NPC tiles, so the ready button can already
            // find a labelled self tile.
            await InitSelfUI();
            this.m_EndorsementsTextMeshProUGUI.text = this.advertisingData.Endorsements;
            this.npcPrepareCts = new CancellationTokenSource();
            // Returns once every NPC is ready, and starts the game itself if the player clicked
            // ready first.
            await NpcPrepareProcedure(this.npcPrepareCts.Token);
        }


        /// <summary>
        /// Undoes what the game set up: the app-switch listener, background music, every loop and
        /// countdown, the main model's transform and emotion, and the NPC models still loaded.
        /// </summary>
        public override async void OnClose(System.Object userData, Action closeComplete)
        {
            App.Make<MonoBridge>().ReleaseApplicationSwitch(OnSwitchApp);
            App.Make<AudioManager>().PlayBGMusic(false);
            this.StopAllAnim();
            CustomHelper.LifeEventDispatcherRaiseEvent(Constant.UIMsg.ResetMainModelTransform, false);
            CustomHelper.LifeEventDispatcherRaiseEvent(Constant.UIMsg.ResetMainModelEmotion);
            // NPCs with skipSimulate set already had their model removed by Leave or Eliminate, so
            // only the others are removed here.
            foreach (var npc in allNpcUI)
            {
                if (!npc.skipSimulate)
                {
                    ModelFactory.RemoveStrangerModel(npc.OriginData);
                }
            }
            base.OnClose(userData, closeComplete);
            // Waits one frame after the base close before releasing the panel instance.
            await UniTask.DelayFrame(1);
            CoreHotFix.UI.Release<SuperBrainPanel>();
        }

        /// <summary>
        /// 停止全部动画
        /// </summary>
        private void StopAllAnim()
        {
            StopAdvertisingAnim();
            StopOnLineNumAnim();
            StopGreenLightAnim();
            StopReadyStagebarrageAnim();
            StopGameBarrageAnim();
            StopNpcSimulate();
            StopCountDown();
        }

        #endregion

        #region 数据操作

        private void ConfirmData()
        {
            // Caches the three databases plus the icon atlas and the two prefabs loaded by name;
            // everything later in the panel reads these fields.
            this.superBrainDatabase = DatabaseSet.GetDatabase<SuperBrainDatabase>();
            this.numericalDatabase = DatabaseSet.GetDatabase<NumericalDatabase>();
            this.questionDatabase = DatabaseSet.GetDatabase<QuestionDatabase>();
            this.iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            this.barrageItem = DatabaseSet.GetAsset<GameObject>("BarrageItem");
            this.answerItem = DatabaseSet.GetAsset<GameObject>("SuperBrainAnswer");
        }

        #endregion

        #region 加载模型

        //生成随机NPC数据（固定生成6个陌生人）
        private async UniTask GenerateNPC()
        {
            // Each NPC gets an age of 23 to 50, an even chance of either gender, a like percentage
            // from AlgorithmHelper and a looks value of 25 to 90.
            allNpcCompetitor = new List<SpecificStrangerData>();
            var npcCount = 6;
            var task = new UniTask[npcCount];
            for (int i = 0; i < npcCount; i++)
            {
                int Age = FixedRandom.Range(23, 50, false);
                var Gender = CustomHelper.SatisfyProbility(50, false) ? EnumGender.MALE : EnumGender.FEMALE;//性别
                var LikePercent = AlgorithmHelper.CalLikePercent(Gender, EnumActivitiesType.Exhibition);//玩家与异性交往相容度
                var HandsomePercent = FixedRandom.Range(25, 90, false);//个人样貌
                allNpcCompetitor.Add(CustomHelper.GetSpecificStrangerData(Age, Gender, LikePercent, string.Empty, HandsomePercent));
                // Every model load is started inside the loop and all six are awaited together, so
                // they load in parallel.
                task[i] = ModelFactory.LoadStrangerModel(allNpcCompetitor[i]);
            }
            await UniTask.WhenAll(task);
        }

        #endregion

        #region 加载数据

        /// <summary>
        /// Fills the bonus for question numbers 6 to 15: 4000 doubled each step up to question 10,
        /// then tripled each step, giving 4000, 8000, 16000, 32000, 64000, 192000, 576000, 1728000,
        /// 5184000 and 15552000.
        /// </summary>
        private void FillBonusDic()
        {
            bonusList = new Dictionary<int, long>();
            for (var i = 6; i <= 15; i++)
            {
                // Trace for question 12: min(6, 4) gives 2 to the 4th, or 16; max(2, 0) gives 3
                // squared, or 9; 4000 × 16 × 9 = 576000.
                var money = 4000 * Math.Pow(2, math.min(i - 6, 4)) * Math.Pow(3, Math.Max(i - 10, 0));
                bonusList.Add(i, (long)money);
            }
        }

        #endregion

        #region 动画

        async UniTaskVoid StartAdvertisingAnim(CancellationToken token)
        {
            var result = advertisingData.AdvertisingDesc;
            var lastIndex = result.Count;
            while (true)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(1.5), DelayType.DeltaTime, PlayerLoopTiming.Update, token);
                if (lastIndex < 0)
                {
                    lastIndex = result.Count;
                }
                if (lastIndex == result.Count)
                {
                    lastIndex = result.Count;
                    await SetDotweenAnimData(CoreMain.Loc.GS("[SuperBrain.LiveTitle]"), token);
                }
                else
                {
                    await SetDotweenAnimData(result[lastIndex], token);
                }
                lastIndex--;
            }
        }

        /// <summary>
        /// Clones the title template under the animation root, scrolls it left at a constant speed
        /// and destroys it when the tween ends.
        /// </summary>
        async UniTask SetDotweenAnimData(string label, CancellationToken token)
        {
            var cancel = new CancellationTokenSource();
            var linkToken = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token, token);//这一步应该可以叫链接更加准确
            var ins = UnityEngine.Object.Instantiate(m_LiveTitleTemplateTextMeshProUGUI.gameObject, m_TitleAnimRootRectTransform).transform;
            ins.gameObject.SetActive(true);
            ins.GetComponent<TextMeshProUGUI>().text = label;
            // Waits a frame before reading the width, so the size reflects the label just
            // assigned.
            await UniTask.WaitForEndOfFrame();
            var width = ins.RectTransform().sizeDelta.x;
            // The distance and duration both grow with the label width so the speed stays 300
            // units per second: a width of 200 moves to -525 in (650 + 200) / 300 ≈ 2.83 seconds.
            var targetY = 325 + width;
            float duration = (650 + width) / 300;
            await ins.DOLocalMoveX(-targetY, duration)
                .SetEase(Ease.Linear).ToUniTask(TweenCancelBehaviour.Kill, linkToken.Token);
            // Cancels the local half of the linked source once the tween is done.
            cancel.SafeCancel();
            // Unity's overloaded null check also covers a clone already destroyed with its parent.
            if (ins != null)
            {
                UnityEngine.Object.Destroy(ins.gameObject);
            }
        }

        /// <summary>
        /// Shows a made-up online count starting at 8500 to 9500 and changes it every 0.2 to 1.5
        /// seconds by 15 to 500, rising 65 percent of the time.
        /// </summary>
        async UniTaskVoid StartFakeOnlineNumAnim(CancellationToken token)
        {
            int num = FixedRandom.Range(8500, 9500, true);
            this.m_OnlineNumTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[SuperBrain.OnlineNumFormat]"), CustomHelper.MoneyFormat(num));
            var tempNum = num;
            while (true)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(FixedRandom.Range(0.2f, 1.5f, true)), cancellationToken: token);
                var increase = CustomHelper.SatisfyProbility(65, true) ? true : false;//偏向增长
                var changeNum = FixedRandom.Range(15, 500, true);//伪造随机数幅度
                int finalNum;
                // Each new value is measured from the starting num, not from the last shown value,
                // so the display jitters around that start.
                if (increase == true)
                {
                    finalNum = num + changeNum;
                }
                else
                {
                    finalNum = num - changeNum;
                }
                // A step that would pass 9999 or fall below 8000 is applied in the opposite
                // direction instead: starting from 9400, +700 is impossible but +500 gives 9900,
                // while a roll of +600 would not occur since changes stop at 500.
                if (finalNum > 9999)
                {
                    tempNum = num - changeNum;
                }
                else if (finalNum < 8000)
                {
                    tempNum = num + changeNum;
                }
                else
                {
                    tempNum = finalNum;
                }
                this.m_OnlineNumTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[SuperBrain.OnlineNumFormat]"), CustomHelper.MoneyFormat(tempNum));
            }
        }

        /// <summary>
        /// Toggles the green light every 0.5 seconds until its token is cancelled.
        /// </summary>
        async UniTaskVoid StartGreenLightAnim(CancellationToken token)
        {
            while (true)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(0.5), DelayType.DeltaTime, PlayerLoopTiming.Update, token);
                var curState = m_GreenLightRectTransform.gameObject.activeSelf;
                m_GreenLightRectTransform.gameObject.SetActive(!curState);
            }
        }

        /// <summary>
        /// Plays exactly three rounds, two seconds apart, of 2 to 5 advertising barrages at
        /// randomly chosen spawn positions.
        /// </summary>
        async UniTaskVoid StartReadyStageBarrageAnim(CancellationToken token)
        {
            var allBornPosList = this.numericalDatabase.SuperBrainRule.BarrageBornPos;
            var labeList = this.advertisingData.AdvertisingBarrageDesc;
            int times = 0;
            while (times < 3)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(2L), DelayType.DeltaTime, PlayerLoopTiming.Update, token);
                var barrageCount = FixedRandom.Range(2, 5, true);
                // Spawn positions are drawn once per round and indexed by i, so each item in a
                // round gets its own entry of the drawn list.
                var randomPos = CustomHelper.GetRandomSpecificNumElement(allBornPosList, barrageCount, null, true).ToList();
                for (int i = 0; i < barrageCount; i++)
                {
                    SpwanBarrage(randomPos[i],CustomHelper.GetRandomElement(labeList, null, true)).Forget();
                }
                times++;
            }
            // Cancels its own source after the third round; the items already spawned keep
            // scrolling under their own tokens.
            this.StopReadyStagebarrageAnim();
        }

        /// <summary>
        /// Runs for the whole game, mixing advertising lines with the general barrage library and
        /// spawning 2 to 5 items every two seconds.
        /// </summary>
        async UniTaskVoid StartGameBarrageAnim(CancellationToken token)
        {
            int addtionTime = 0;
            var allBornPosList = this.numericalDatabase.SuperBrainRule.BarrageBornPos;
            var labeList = this.advertisingData.AdvertisingBarrageDesc.Concat(this.superBrainDatabase.BarrageLibrary).ToList();
            while (true)
            {
                // After 25 or more items have been spawned, waits a longer 5 to 7 seconds and
                // starts counting again, giving the stream periodic pauses.
                if (addtionTime >= 25)
                {
                    addtionTime = 0;
                    await UniTask.Delay(TimeSpan.FromSeconds(FixedRandom.Range(5d, 7d, true)), DelayType.DeltaTime, PlayerLoopTiming.Update, token);
                }
                else
                {
                    await UniTask.Delay(TimeSpan.FromSeconds(2L), DelayType.DeltaTime, PlayerLoopTiming.Update, token);
                }
                var barrageCount = FixedRandom.Range(2, 5, true);
                addtionTime += barrageCount;
                var randomPos = CustomHelper.GetRandomSpecificNumElement(allBornPosList, barrageCount, null, true).ToList();
                for (int i = 0; i < barrageCount; i++)
                {
                    SpwanBarrage(randomPos[i],CustomHelper.GetRandomElement(labeList, null, true)).Forget();
                }
            }
        }

        /// <summary>
        /// Each barrage gets its own token source, registered before any await so
        /// StopBarrageListAnim can cancel it at any stage.
        /// </summary>
        async UniTaskVoid SpwanBarrage(Vector2 pos, string str)
        {
            var cts = new CancellationTokenSource();
            barrageCancellationTokenSources.Add(cts);
            await UniTask.WaitForEndOfFrame(cts.Token);//需要等到位置锚定给正确的布局位置
            var ins = UnityEngine.Object.Instantiate(barrageItem, m_BarrageAreaRectTransform.transform).transform;
            ins.RectTransform().anchoredPosition = pos;
            ins.Find("Content").GetComponent<TextMeshProUGUI>().text = str;
            ins.GetComponent<UnityEngine.UI.Image>().sprite = iconAtlas.GetSprite($"Img_SuperBrain_Barrage{FixedRandom.Range(0, 4, true)}");
            // The end point lies past the left edge by 35 units per character: a 10 character
            // string ends at -473 - 350 - 100 = -923.
            var targetX = -473 - str.Length * 1 * 35 - 100f;
            // Despite the name this is a duration in seconds at 300 units per second: from x = 500
            // to -923 it takes 1423 / 300 ≈ 4.74 seconds.
            var speed = (pos.x - targetX) / 300;
            await ins.DOLocalMoveX(targetX, speed).SetEase(Ease.Linear).WithCancellation(cts.Token);
            cts.SafeCancel();
            // Dropped from the list after a normal finish; a cancelled item is cleared by
            // StopBarrageListAnim instead.
            this.barrageCancellationTokenSources.Remove(cts);
            if (ins != null)
            {
                UnityEngine.Object.Destroy(ins.gameObject);
            }
        }

        void StopAdvertisingAnim() => this.advertisingAnimCts.SafeCancel();

        void StopOnLineNumAnim() => this.onLineNumCts.SafeCancel();

        void StopGreenLightAnim() => this.greenLightCts.SafeCancel();

        /// <summary>
        /// Cancels every live barrage item and empties the list.
        /// </summary>
        void StopBarrageListAnim()
        {
            if (this.barrageCancellationTokenSources.Count == 0)
            {
                return;
            }

            foreach (var cts in this.barrageCancellationTokenSources)
            {
                cts.SafeCancel();
            }
            this.barrageCancellationTokenSources.Clear();
        }

        void StopReadyStagebarrageAnim() => this.readyStagebarrageCts.SafeCancel();

        /// <summary>
        /// Stops spawning and also stops every item still on screen.
        /// </summary>
        void StopGameBarrageAnim()
        {
            this.gameBarrageCts.SafeCancel();
            this.StopBarrageListAnim();
        }

        void StopNpcSimulate() => this.npcSimulateCts.SafeCancel();
        

        #endregion

        #region 游戏流程

        #region 准备

        /// <summary>
        /// Builds an NpcUI per competitor, shows the waiting label, then runs every NPC's staggered
        /// Ready concurrently before attempting to start the game.
        /// </summary>
        async UniTask NpcPrepareProcedure(CancellationToken token)
        {
            // The stranger UI models are asked for only after a frame has passed.
            await UniTask.WaitForEndOfFrame();//需要等到3dui生成完毕
            var parent = this.m_TopPlateRectTransform.transform;
            this.allNpcUI = new List<NpcUI>();
            for (int i = 0; i < this.allNpcCompetitor.Count; i++)
            {
                var npcCompetitor = allNpcCompetitor[i];
                // Tile roots are looked up by name, NpcVideoRoot1 to NpcVideoRoot6, so the prefab
                // needs one per competitor.
                var npcRoot = parent.Find($"NpcVideoRoot{i + 1}");
                var npcData = await ModelFactory.GetStrangerUIModel(npcCompetitor);
                var raw = npcRoot.Find("NpcRaw").GetComponent<RawImage>();
                // Points the NPC's 2D camera at this tile's RawImage so the tile shows the live
                // model.
                npcData.SetCameraRT(raw: raw, cameraType: EnumPlayerModelCamera.TwoD);
                raw.gameObject.SetActive(true);
                var sign = npcRoot.Find("Sign/SignLabel").GetComponent<TextMeshProUGUI>();
                var leave = npcRoot.Find("Leave");
                var eliminate = npcRoot.Find("Eliminate");
                var readyLight = npcRoot.Find("NpcReadyLight");
                var right = npcRoot.Find("AnswerRight");
                var npcUI = new NpcUI(npcCompetitor, npcData, raw, leave, eliminate, sign, readyLight, right);
                this.allNpcUI.Add(npcUI);
                npcUI.ShowLabel(CoreMain.Loc.GS("[SuperBrain.WaitForPrepare]"));
            }
            var readyTask = new List<UniTask>();
            foreach (var npc in this.allNpcUI)
            {
                readyTask.Add(npc.Ready());
            }
            await UniTask.WhenAll(readyTask.ToArray());
            // The flag is set before checking selfReady, so a ready click after this point sees it
            // and starts the game from OnReadyClick instead.
            this.allNpcReady = true;
            if (this.selfReady)
            {
                this.StartGame();
            }
        }

        /// <summary>
        /// Hides the right-answer mark on every NPC still in play before the next question.
        /// </summary>
        void ResetAllNpcUI()
        {
            foreach (var npc in this.allNpcUI)
            {
                if (npc.skipSimulate)
                {
                    continue;
                }
                npc.ShowRightState(false);
            }
        }

        /// <summary>
        /// At checkpoints every NPC still in play leaves with its LeaveRate chance: after index 7
        /// that is 20 percent, after 10 it is 46, after 13 it is 84.
        /// </summary>
        void AllNPCSimulateLeave()
        {
            foreach (var npc in this.allNpcUI)
            {
                if (npc.skipSimulate)
                {
                    continue;
                }
                if (CustomHelper.SatisfyProbility(npc.LeaveRate, false))
                {
                    npc.Leave();
                }
            }
        }

        /// <summary>
        /// Loads the player's UI model under the 3D root, renders it into the self tile and shows
        /// it idling with the waiting label.
        /// </summary>
        async UniTask InitSelfUI()
        {
            this.selfModelData = await ModelFactory.GetUIModel(LifePlayer.SelfPlayer);
            this.selfModelData.SetParent(CustomHelper.MonoBridge.Root3D);
            selfModelData.Root.gameObject.SetActive(true);
            selfModelData.SetCameraRT(raw: this.m_SelfRawRawImage, cameraType: EnumPlayerModelCamera.SmallHead);
            this.m_SelfRawRawImage.gameObject.SetActive(true);
            this.ShowSelfSignLabel(CoreMain.Loc.GS("[SuperBrain.WaitForPrepare]"));
            selfModelData.PlayAnim(EnumModelMotion.Anim_Daze, AnimPlayMode.Loop);
        }

        void ShowSelfSignLabel(string str)
        {
            this.m_SignLabelTextMeshProUGUI.text = str;
        }

        /// <summary>
        /// Shows the bonus of the current question, which is 0 for questions 1 to 5.
        /// </summary>
        void ShowSelfGetBonus()
        {
            this.ShowSelfSignLabel(string.Format(CoreMain.Loc.GS("[SuperBrain.CurBonusFormat]"), CustomHelper.MoneyFormat(this.GetCurQuestionBonus())));
        }

        /// <summary>
        /// Moves from the ready stage to the question stage: records the achievement, resets the
        /// revive, swaps the barrage loops, loads questions and bonuses, then asks the first
        /// question.
        /// </summary>
        void StartGame()
        {
            Debug.Log("进入答题阶段");
            App.Make<AchivementTaskCenter>().JoinSuperbrainTime.Record();
            App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.JoinSuperbrainTime, 1);//统一记录进入超级大脑次数
            // Allows one revive for this match.
            this.reLife = false;
            this.m_ReturnButton.gameObject.SetActive(false);
            this.m_AdRefreshButton.gameObject.SetActive(true);//与复活放到一起方便阅读
            //隐藏开始准备提示
            this.StopReadyStagebarrageAnim();
            //开始弹幕动画
            this.gameBarrageCts = new CancellationTokenSource();
            StartGameBarrageAnim(this.gameBarrageCts.Token).Forget();
            //准备答题数据
            this.currentQuestionIndex = 0;
            this.SetGameRootUI();
            // Questions are indexed directly by currentQuestionIndex up to 14, so the list needs
            // at least 15 entries.
            this.allQuestions = this.questionDatabase.GetSuperBrainQuestions();
            this.FillBonusDic();
            this.AllCompetitorSetInGameState();
            // From here on, leaving the app deducts time from the running question.
            App.Make<MonoBridge>().ListenApplicationSwitch(OnSwitchApp);
            StartGameProcedure(true);
        }

        /// <summary>
        /// 监听切换 
        /// </summary>
        void OnSwitchApp(int time)
        {
            // The first switch after OnAdRefreshQuesClick cleared reduceSwitchTime is free and
            // only re-arms the flag; later switches subtract the reported time from
            // curQuestionTime.
            if (!reduceSwitchTime)
            {
                reduceSwitchTime = true;
                return;
            }
            curQuestionTime -= time;
        }
        #endregion

        #region 游戏

        /// <summary>
        /// Resets the per-question flags, advances the index unless this is the first question,
        /// shows the question, starts the NPC simulation and, from index 5 on, the countdown.
        /// </summary>
        void StartGameProcedure(bool firstQuestion = false)
        {
            // allNpcHadAnserred is reset only while some NPC is in play; with none left it keeps
            // its last value, and NpcSimulate sets it again at once anyway.
            if (allNpcUI.FindAll((o) => !o.skipSimulate).Count > 0)
            {
                this.allNpcHadAnserred = false;
            }
            this.selfAnswerred = false;
            this.selfCurQuesRight = false;
            this.curIsReLifeProcedure = false;
            // Re-arms time deduction, so only an ad clicked during this question makes one switch
            // free.
            this.reduceSwitchTime = true;
            if (!firstQuestion)
            {
                this.currentQuestionIndex++;//根据启动方式递增题号
                this.ResetAllNpcUI();
            }//第一个题目不需要递增
            //载入题目
            var question = this.allQuestions[this.currentQuestionIndex];
            this.SetQuestionUI(question);
            this.npcSimulateCts = new CancellationTokenSource();
            // Each question gets a new source, since NpcSimulate cancels the previous one when it
            // finishes.
            NpcSimulate(npcSimulateCts.Token).Forget();
            this.selfModelData.PlayAnim(EnumModelMotion.Anim_shine, AnimPlayMode.Reverse);
            this.selfModelData.DoEmotion(EnumModelEmotionType.THINK, true);
            //开始倒计时
            if (currentQuestionIndex < 5)
            {
                // Questions 1 to 5 get no countdown and end only when both the player and the NPCs
                // have answered.
                this.m_TimerLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[SuperBrain.NoTimeLimit]");
                return;
            }
            // Timed questions give 15 seconds plus the talent bonus time.
            this.curQuestionTime = 15 + (int)Life.CurrentLife.TalentValue.SpecialZiDanShijian.AddTime;
            // When the timer runs out, QuestionEnd treats an unanswered question as a failure.
            StartCountDown(QuestionEnd).Forget();
        }

        void SetQuestionUI(Question question)
        {
            // Shows the question number through ArabToChinese and the bonus for this question.
            this.m_BonusContentTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[SuperBrain.BonusContent]"), CustomHelper.ArabToChinese(this.currentQuestionIndex + 1), CustomHelper.MoneyFormat(this.GetCurQuestionBonus()));
            this.m_QuestionContentTextMeshProUGUI.text = question.Content;
            CustomHelper.ClearChilds(this.m_AnserRootRectTransform);
            // The code treats the first entry of question.Answer as the correct one and relies on
            // ChangeElementIndex leaving it at randomExchangeIndex, which becomes rightIndex.
            var tempAnserList = new List<string>(question.Answer);
            var randomExchangeIndex = FixedRandom.Range(0, tempAnserList.Count, false);
            var rightIndex = randomExchangeIndex;
            CustomHelper.ChangeElementIndex(tempAnserList, 0, randomExchangeIndex);
            List<Button> allBtns = new List<Button>();
            void RecolorAllNotInteractBtn()
            {
                // Disables the Button component of every option still interactable once an answer
                // is confirmed, so no second answer can be chosen; an option already removed keeps
                // its faded look.
                foreach (var btn in allBtns)
                {
                    if (btn.interactable)
                    {
                        btn.enabled = false;
                    }
                }
            }
            for (int i = 0; i < tempAnserList.Count; i++)
            {
                // Each click handler captures its own copy, so it reports its own position and
                // compares it with rightIndex.
                var index = i;//i有可能会在循环中被修改
                var anser = tempAnserList[index];
                var ins = UnityEngine.Object.Instantiate(this.answerItem, this.m_AnserRootRectTransform).transform;
                var textTmp = ins.Find("Label").GetComponent<TextMeshProUGUI>();
                textTmp.text = $"{CustomHelper.GetEnlishStrByIndex(index)}. {anser}";
                var btn = ins.GetComponent<Button>();
                allBtns.Add(btn);
                // A click compares its position with rightIndex and passes the disabling function
                // on, to run after confirmation.
                CustomHelper.AddListenerWithAudio(btn, () => OnAnswerClick(index == rightIndex, textTmp, index, RecolorAllNotInteractBtn));
            }
            void DeleteWrongAnswer()
            {
                // Assumes exactly four options; the right one is removed from the candidates, then
                // one of the remaining three is disabled and faded to alpha 110.
                var tempWrongAnswerList = new List<int>() { 0, 1, 2, 3 };
                tempWrongAnswerList.Remove(rightIndex);
                //随机抽取一个错误答案删除
                var randomIndex = CustomHelper.GetRandomElement(tempWrongAnswerList, null, false);
                var removeRootTransform = this.m_AnserRootRectTransform.GetChild(randomIndex);
                var removeBtn = removeRootTransform.GetComponent<Button>();
                removeBtn.interactable = false;
                removeRootTransform.Find("Label").GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, 110);//不想改button的transition多态了，直接改图片通道参数
            }
            if (currentQuestionIndex < 14)
            {
                // Wrong-answer removal and the ad button are offered only before the final
                // question.
                this.deleteWrongAnswerCB = DeleteWrongAnswer;
                this.ShowAdRefresh(true);//选项统一到生成分支里面便于管理
            }
        }

        /// <summary>
        /// Null-conditional, so it is harmless if the button reference is missing.
        /// </summary>
        void ShowAdRefresh(bool show) => this.m_AdRefreshButton?.gameObject.SetActive(show);

        /// <summary>
        /// Runs every remaining NPC's answer concurrently; when all have answered it ends the
        /// question only if the player has already answered or is in a revive, otherwise
        /// ContinueGame or the timer ends it later.
        /// </summary>
        async UniTaskVoid NpcSimulate(CancellationToken token)
        {
            var allTask = new List<UniTask>();
            foreach (var npc in this.allNpcUI)
            {
                if (npc.skipSimulate)
                {
                    continue;
                }
                allTask.Add(npc.SimulateAnser(this.currentQuestionIndex, this.GetCurQuestionBonus(), token));
            }
            // With no NPCs left the task array is empty and the flag is set immediately.
            await UniTask.WhenAll(allTask.ToArray());
            this.StopNpcSimulate();
            this.allNpcHadAnserred = true;
            if (this.selfAnswerred || curIsReLifeProcedure)
            {
                this.QuestionEnd();
            }
        }
        /// <summary>
        /// Returns 0 for questions below 6, which have no entry; the long value is cast to int,
        /// which the largest entry of 15552000 fits.
        /// </summary>
        private int GetCurQuestionBonus()
        {
            if (this.bonusList.TryGetValue((this.currentQuestionIndex + 1), out var bonus))
            {
                return (int)bonus;
            }
            return 0;
        }

        /// <summary>
        /// Looks one question ahead, used by the checkpoint dialog to show what continuing would
        /// pay.
        /// </summary>
        private int GetNextQuestionBonus()
        {
            if (this.bonusList.TryGetValue((this.currentQuestionIndex + 2), out var bonus))
            {
                return (int)bonus;
            }
            return 0;
        }

        /// <summary>
        /// Counts curQuestionTime down once per second, turning the label red in the last seconds,
        /// and invokes the callback when it reaches zero; if the time is already zero or below, the
        /// callback runs at once.
        /// </summary>
        async UniTaskVoid StartCountDown(Action callback)
        {
            countDownCts?.SafeCancel();
            countDownCts = new CancellationTokenSource();
            var token = countDownCts.Token;
            this.m_TimerLabelTextMeshProUGUI.color = Color.white;
            this.m_TimerLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[SuperBrain.CountDownFormat]"), this.curQuestionTime);
            while (curQuestionTime > 0)
            {
                // SatisfyRegion decides the 1 to 5 range that switches the label to red.
                if (CustomHelper.SatisfyRegion(curQuestionTime, 1, 5))
                {
                    this.m_TimerLabelTextMeshProUGUI.color = Color.red;
                }
                await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: token);
                curQuestionTime--;
                this.m_TimerLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[SuperBrain.CountDownFormat]"), this.curQuestionTime);
            }
            callback?.Invoke();
        }

        void StopCountDown() => this.countDownCts?.SafeCancel();

        /// <summary>
        /// Restarts the countdown from the remaining time only if some time is left; with noAuto
        /// set, expiry does nothing, so the question then ends through ContinueGame or NpcSimulate
        /// instead.
        /// </summary>
        void ContinueCountDown(bool noAuto = false)
        {
            if (curQuestionTime > 0)
            {
                this.StartCountDown(() =>
                {
                    if (!noAuto)//用户主动选择是不会自动结束小问的
                    {
                        this.QuestionEnd();
                    }
                }).Forget();
            }
        }

        /// <summary>
        /// Confirms an answer, either directly in the last moments of a timed question or through a
        /// confirmation dialog.
        /// </summary>
        void OnAnswerClick(bool right, TextMeshProUGUI textTmp, int index, Action okAc)
        {
            var remainSec = curQuestionTime - 2;//防止读秒声覆盖提醒
            remainSec = math.max(0,remainSec);
            // Example: with 2 seconds left, remainSec is 0 and the answer is taken at once; with
            // 10 left, the dialog gets 8. A time of 0, as on untimed questions, also gives 0 but
            // goes to the dialog.
            if (curQuestionTime > 0 && remainSec == 0)
            {
                this.OnAnserConfirm(right, textTmp);
                okAc?.Invoke();
            }
            else
            {
                // The dialog gets remainSec together with a TimeOut option that has no action, and
                // only the OK option confirms.
                DialogFactory.Dialog(
                        EnumDialogType.DIALOG,
                        EnumDialogStyle.Iconfy,
                        EnumActivitiesType.Rest,
                        EnumAnimType.NONE,
                        remainSec
                    )
                    .SetTitle(Constant.LocStr.SuperBrain)
                    .AddText(string.Format(CoreMain.Loc.GS("[SuperBrain.PleaseConfirmAnswer]"), CustomHelper.GetEnlishStrByIndex(index)))
                    .AddOption(
                        Constant.LocStr.OK,
                        () =>
                        {
                            this.OnAnserConfirm(right, textTmp);
                            okAc?.Invoke();
                        }
                    )
                    .AddOption(Constant.LocStr.LetMeThink)//规定选择框内部不允许文案换行
                    .AddOption(string.Empty, null, EnumEventType.TimeOut)
                    .Show();
            }
        }

        /// <summary>
        /// Applies the player's answer: feedback, flags and label color, then either continues,
        /// offers the one-time revive, or ends the game.
        /// </summary>
        void OnAnserConfirm(bool right, TextMeshProUGUI textTmp)
        {
            if (right)
            {
                this.selfModelData.PlayAnim(EnumModelMotion.Anim_Agree, AnimPlayMode.Loop);
                this.selfModelData.PlayModelEmotion(EnumModelEmotionType.HAPPY, EnumModelEmotionType.THINK);
            }
            App.Make<AudioManager>().Play(right ? EnumSuperBrainAudio.Right : EnumSuperBrainAudio.Wrong);
            // Marks the question as answered before ContinueGame, so NpcSimulate can end the
            // question if it finishes later.
            selfAnswerred = true;
            this.ShowAdRefresh(false);
            selfCurQuesRight = right;
            textTmp.color = right ? Color.green : Color.red;
            if (this.selfCurQuesRight)
            {
                // ContinueGame ends the question now only if the NPCs have all answered.
                this.ContinueGame();
            }
            else
            {
                //防止点击选项后计时器归0后弹出时间到了报错
                if (currentQuestionIndex < 14 && !reLife)//复活【2】
                {
                    // The timer is paused while the revive offer is open, and selfAnswerred is
                    // cleared so the NPC simulation cannot end the question during the offer.
                    selfAnswerred = false;//因为不确定是否点击广告，提前设置为false，便于复活后恢复流程
                    StopCountDown();
                    DialogFactory.Dialog(
                        EnumDialogType.DIALOG,
                        EnumDialogStyle.Iconfy,
                        EnumActivitiesType.Rest,
                        EnumAnimType.NONE
                    )
                    .SetTitle("超级大脑")
                    .AddText("是否插播一条广告进行复活（每场比赛仅一次机会）？")
                    .AddAdOption(
                        "观看广告",
                        "超级大脑复活",
                        () =>
                        {
                            // A watched ad counts as surviving this question: the revive is used
                            // up and curIsReLifeProcedure lets QuestionEnd pass it.
                            this.reLife = true;
                            curIsReLifeProcedure = true;
                            ContinueGame();
                        },
                        customCancelCallBack:()=>
                        {
                            // Resumes the timer without auto end before GameOver, which stops it
                            // again.
                            this.ContinueCountDown(true);//禁止自动结束了小问流程
                            this.GameOver();
                        }
                    )
                    .AddOption("算了", () =>
                    {
                        this.GameOver();
                    })
                    .Show()
                    .SetCustomAcitonOnDialogDestroy(() => this.ContinueCountDown(true));//如果警告框不是广告回调中关闭，那么继续计时
                }
                else
                {
                    this.GameOver();
                }
            }
        }

        /// <summary>
        /// Shows the bonus now held and ends the question if the NPCs are done; otherwise
        /// NpcSimulate ends it when they finish.
        /// </summary>
        void ContinueGame()//适配普通回答正确和看广告回答正确
        {
            this.ShowSelfGetBonus();
            if (allNpcHadAnserred)
            {
                this.QuestionEnd();
            }
        }

        /// <summary>
        /// Ends the match after a wrong answer with nothing won: stops the timer and NPCs, shows a
        /// zero bonus and closes the panel from a dialog with an Auto option.
        /// </summary>
        void GameOver()
        {
            //结束倒计时
            this.StopCountDown();
            this.StopNpcSimulate();
            this.ShowSelfSignLabel(string.Format(CoreMain.Loc.GS("[SuperBrain.CurBonusFormat]"), 0));
            DialogFactory.Dialog(
                EnumDialogType.DIALOG,
                EnumDialogStyle.Iconfy,
                EnumActivitiesType.Rest,
                EnumAnimType.NONE,
                2)
                .SetTitle(Constant.LocStr.SuperBrain)
                .AddText(CoreMain.Loc.GS("[SuperBrain.WrongAnswerTip]"))
                .AddOption(
                    Constant.LocStr.OK,
                    () => CoreHotFix.UI.Close(this),
                    EnumEventType.Auto
                )
                .Show();
        }

        /// <summary>
        /// Decides the outcome of the question: failure if the player neither answered nor revived,
        /// a checkpoint or win at indexes 7, 10, 13 and 14, otherwise a short host dialog leading
        /// to the next question.
        /// </summary>
        void QuestionEnd()
        {
            this.ShowAdRefresh(false);
            this.StopCountDown();
            // Closes a revive or confirmation dialog still open when the question ends.
            DialogEventPanel.DestroyCurDialogOrEventPrefab();//关闭可能没有点击的广告弹窗
            // Reached when the timer ran out with no answer; the failure is written to the life
            // history before the panel closes.
            if (!this.selfAnswerred && !curIsReLifeProcedure)
            {
                //展示gameover
                ShowSelfSignLabel(string.Format(CoreMain.Loc.GS("[SuperBrain.CurBonusFormat]"), 0));
                DialogFactory.Dialog(
                    EnumDialogType.DIALOG,
                    EnumDialogStyle.Iconfy,
                    EnumActivitiesType.Rest,
                    EnumAnimType.NONE,
                    2)
                    .SetTitle(Constant.LocStr.SuperBrain)
                    .AddText(CoreMain.Loc.GS("[SuperBrain.NotAnswerWithTimeLimit]"))
                    .AddOption(
                        Constant.LocStr.OK,
                        () =>
                        {
                            this.GenerateHisRec();
                            CoreHotFix.UI.Close(this);
                        },
                        EnumEventType.Auto
                    )
                    .Show();
            }
            else if (this.currentQuestionIndex == 7 || this.currentQuestionIndex == 10 || this.currentQuestionIndex == 13 || this.currentQuestionIndex == 14)
            {
                // Checkpoints fall after questions 8, 11 and 14 and the win after question 15.
                var curBonus = this.GetCurQuestionBonus();
                if (this.currentQuestionIndex == 14)
                {
                    // All loops stop before the win effects play.
                    this.StopAllAnim();
                    WinChamp(curBonus).Forget();
                }
                else
                {
                    // The leave roll happens before the dialog, so departed NPCs show as left
                    // while the player decides.
                    this.AllNPCSimulateLeave();
                    // Example at index 7: question 8 done, 16000 held, 32000 for the next one, 7
                    // questions to the champion.
                    DialogFactory.Dialog(
                           EnumDialogType.DIALOG,
                           EnumDialogStyle.Iconfy,
                           EnumActivitiesType.Rest,
                           EnumAnimType.NONE)
                       .SetTitle(CoreMain.Loc.GS("[SuperBrain.StageFinish]"))
                       .AddText(string.Format(CoreMain.Loc.GS("[SuperBrain.CurProgressFormat]"), this.currentQuestionIndex + 1, CustomHelper.MoneyFormat(curBonus), CustomHelper.MoneyFormat(this.GetNextQuestionBonus())))
                       .AddText(string.Format(CoreMain.Loc.GS("[SuperBrain.DistanceToChampFormat]"), 14 - this.currentQuestionIndex))
                       .AddText(string.Format(CoreMain.Loc.GS("[SuperBrain.ContinueOrTakeBonus]")))
                       .AddOption(
                           CoreMain.Loc.GS("[SuperBrain.Continue]"),
                           () => this.StartGameProcedure()
                       )
                       .AddOption(
                           CoreMain.Loc.GS("[SuperBrain.Leave]"),
                           () =>
                           {
                               // Leaving asks for a final confirmation showing the amount, and
                               // only its OK pays out through CloseWithBonus.
                               DialogFactory.Dialog(
                                       EnumDialogType.DIALOG,
                                       EnumDialogStyle.Iconfy,
                                       EnumActivitiesType.Rest,
                                       EnumAnimType.NONE)
                                   .SetTitle(CoreMain.Loc.GS("[SuperBrain.TakeBonusTitle]"))
                                   .AddText(string.Format(CoreMain.Loc.GS("[SuperBrain.ProgressSummaryFormat]"), this.currentQuestionIndex + 1, CustomHelper.MoneyFormat(curBonus)))
                                   .AddText(string.Format(CoreMain.Loc.GS("[SuperBrain.WatchBonusFormat]"), CustomHelper.MoneyFormat(curBonus)))
                                   .AddText(CoreMain.Loc.GS("[SuperBrain.ContestEnd]"))
                                   .AddOption(
                                       Constant.LocStr.OK,
                                       () => this.CloseWithBonus(curBonus)
                                   )
                                   .Show();
                           }
                       )
                       .Show();
                }
            }
            else
            {
                // Ordinary questions go on automatically; a revived question shows the revive text
                // instead of the host line.
                DialogFactory.Dialog(
                        EnumDialogType.DIALOG,
                        EnumDialogStyle.Iconfy,
                        EnumActivitiesType.Rest,
                        EnumAnimType.NONE,
                        2
                    )
                    .SetTitle(Constant.LocStr.SuperBrain)
                    .AddText(curIsReLifeProcedure ? "主持人：复活成功！请看下一题" : CoreMain.Loc.GS("[SuperBrain.HostTalk]"))
                    .AddOption(Constant.LocStr.OK, () => this.StartGameProcedure(), EnumEventType.Auto)
                    .Show();
            }
        }

        /// <summary>
        /// Clears every NPC's ready light and sets all signs, including the player's, to the zero
        /// bonus.
        /// </summary>
        void AllCompetitorSetInGameState()
        {
            foreach (var npc in this.allNpcUI)
            {
                npc.InGameState();
            }
            this.m_SelfReadyLightRectTransform.gameObject.SetActive(false);
            this.ShowSelfSignLabel(string.Format(CoreMain.Loc.GS("[SuperBrain.CurBonusFormat]"), 0));
        }

        /// <summary>
        /// Swaps the ready controls for the question controls.
        /// </summary>
        void SetGameRootUI()
        {
            this.m_ReadyStageRectTransform.gameObject.SetActive(false);
            this.m_GameStageRectTransform.gameObject.SetActive(true);
        }
        #endregion

        #region 赢得游戏

        /// <summary>
        /// 展示赢得闯关
        /// </summary>
        async UniTaskVoid WinChamp(int bonus)
        {
            // Shows the effects for three seconds before the win dialog, which pays the final
            // bonus through CloseWithBonus.
            this.m_BoomFXsTransform.gameObject.SetActive(true);
            await UniTask.Delay(TimeSpan.FromSeconds(3)); //待入特效
            DialogFactory.Dialog(
                    EnumDialogType.DIALOG,
                    EnumDialogStyle.Iconfy,
                    EnumActivitiesType.Rest,
                    EnumAnimType.NONE
                )
                .SetTitle(Constant.LocStr.SuperBrain)
                .AddText(CoreMain.Loc.GS("[SuperBrain.WinChampTitle]"))
                .AddText(string.Format(CoreMain.Loc.GS("[SuperBrain.WatchBonusFormat]"), CustomHelper.MoneyFormat(bonus)))
                .AddText(CoreMain.Loc.GS("[SuperBrain.ContestEnd]"))
                .AddOption(
                    Constant.LocStr.OK,
                    () => this.CloseWithBonus(bonus)
                )
                .Show();
        }

        /// <summary>
        /// Pays out and leaves: records achievements, with the champion extras only at index 14,
        /// grants the bonus, writes the history line and returns to the main screens.
        /// </summary>
        void CloseWithBonus(int bonus)
        {
            App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.SuperbrainAndStageTimes, this.currentQuestionIndex + 1);
            if (currentQuestionIndex == 14)
            {
                App.Make<AchivementTaskCenter>().GetSuperbrainChampTime.Record();
                App.Make<IEventDispatcher>().Raise(PhotoHelper.TakeDeathReviewPhotoEvent, new ReviewUserData(EnumDeathReviewPoint.Supreme_Brain, string.Empty, string.Empty));//拍照显眼包
            }
            // Grants the bonus to the player together with the index of the last question
            // answered.
            LifePlayer.GetSuperBrainBonus(LifePlayer.SelfPlayer, bonus, currentQuestionIndex);
            this.GenerateHisRec(bonus);
            // Closing every UI also closes this panel, so OnClose runs its cleanup; the main
            // canvas opens only after the top info panel has opened.
            CoreHotFix.UI.CloseAll(true);
            CoreHotFix.UI.Open<TopInfoPanel>(OpenMode.Cover, null, infoPanel =>
            {
                CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);
            });
        }

        /// <summary>
        /// Writes a history line with the 1-based question number; a bonus of 0 picks the failure
        /// text, anything else the success text with the formatted amount.
        /// </summary>
        void GenerateHisRec(int bonus = 0)
        {
            string str;
            if (bonus == 0)
            {
                str = string.Format(CoreMain.Loc.GS("[SuperBrain.FailedDes]"), this.currentQuestionIndex + 1);
            }
            else
            {
                str = string.Format(CoreMain.Loc.GS("[SuperBrain.SuccessDes]"), this.currentQuestionIndex + 1, CustomHelper.MoneyFormat(bonus));
            }

            Life.CurrentLife.HistoryRecordAdd(str);
        }

        #endregion
        #endregion

        #region 按钮事件

        
        /// <summary>
        /// Existing listeners are removed before adding, so binding again never adds a second
        /// handler.
        /// </summary>
        void BindBtns()
        {
            this.m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(this.m_ReturnButton, OnReturnClick);
            this.m_ReadyBtnButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(this.m_ReadyBtnButton, OnReadyClick);
            this.m_AdRefreshButton.onClick.RemoveAllListeners();//留空并包含一个监听器
            this.m_AdRefreshButton.onClick.AddListener(OnAdRefreshQuesClick);
        }
        #region 插播广告（当前分支刷新题目）
        /// <summary>
        /// Pauses the timer and shows a rewarded ad; the first callback removes one wrong option
        /// and resumes, the second only resumes.
        /// </summary>
        void OnAdRefreshQuesClick()
        {
            this.StopCountDown();
            // Makes the next app switch free, since showing the ad may take the player out of the
            // app.
            this.reduceSwitchTime = false;
            this.ShowAdRefresh(false); 
            CustomHelper.ShowReward(
                "超级大脑去错",
                () =>
                {
                    Debug.Log("删除一个错误答案");
                    this.DeleteWrongAnswer();
                    this.ContinueCountDown();
                },
                () =>
                {
                    this.ContinueCountDown();
                }
            );
        }

        /// <summary>
        /// Runs the current question's removal at most once, then clears it so a second reward
        /// cannot remove another option.
        /// </summary>
        void DeleteWrongAnswer()
        {
            if (this.deleteWrongAnswerCB != null)
            {
                this.deleteWrongAnswerCB();
                this.deleteWrongAnswerCB = null;
            }
        }
        #endregion
        /// <summary>
        /// Asks for confirmation before leaving; only OK closes the panel.
        /// </summary>
        void OnReturnClick()
        {
            //弹出提示
            DialogFactory.Dialog(
                    EnumDialogType.DIALOG,
                    EnumDialogStyle.Iconfy,
                    EnumActivitiesType.Rest,
                    EnumAnimType.NONE)
                .SetTitle(Constant.LocStr.SuperBrain)
                .AddText(CoreMain.Loc.GS("[SuperBrain.QuitCantGetInThisYear]"))
                .AddOption(
                    Constant.LocStr.OK,
                    () => CoreHotFix.UI.Close(this)
                )
                .AddOption(Constant.LocStr.Cancel)
                .Show();
        }

        /// <summary>
        /// The player's half of the ready handshake: marks ready, lights the tile and either starts
        /// the game or waits for the NPCs.
        /// </summary>
        void OnReadyClick()
        {
            selfReady = true;
            this.m_SelfReadyLightRectTransform.gameObject.SetActive(true);
            // Disables the button component, not its GameObject, so the waiting label stays
            // visible but cannot be clicked again.
            this.m_ReadyBtnButton.enabled = false;
            this.ShowSelfSignLabel(CoreMain.Loc.GS("[SuperBrain.HadReady]"));
            if (this.allNpcReady)
            {
                this.StartGame();
            }
            else
            {
                this.m_ReadyLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[SuperBrain.WaitOtherNPCReady]");
            }
        }
        #endregion
    }
}
