/*
 * Runs a driving-exam minigame inside a UI panel. The panel loads a scene prefab through
 * Addressables, renders that scene's camera into a render texture shown by a RawImage, and wires
 * the on-screen wheel, gas and brake to the car. StartProcedure then moves through the exam stages
 * in order: the engine button, the drive to the first finish area, a countdown held in the parking
 * area, and a position check. Each looping animation owns a CancellationTokenSource field, and a
 * watcher task cancels it once a condition turns true. Both pass and failure record the result,
 * reopen the main panels and release the scene and this panel one second later.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using SecondLife;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeMiniGame;
using SecondLife.Helper;
using SecondLife.UI;
using System;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm
{
[UIPrefabName(Name = "DriveTestPanel")]
public partial class DriveTestPanel : UIFormBase
{
    [SerializeField] RawImage m_GameViewRawImage;

    [SerializeField] RectTransform m_TipBoardRectTransform;

    [SerializeField] UnityEngine.CanvasGroup m_TipBoardCanvasGroup;

    [SerializeField] TextMeshProUGUI m_TipLabelTextMeshProUGUI;

    [SerializeField] CarTouch m_WheelRootCarTouch;

    [SerializeField] Image m_BreakImage;

    [SerializeField] CarMoveTrigger m_BreakCarMoveTrigger;

    [SerializeField] Image m_GasImage;

    [SerializeField] CarMoveTrigger m_GasCarMoveTrigger;

    [SerializeField] Image m_GasLightImage;

    [SerializeField] Button m_StartEngineButton;

    [SerializeField] Image m_StartEngineImage;

    [SerializeField] Image m_EngineBlingImage;

    [SerializeField] Image m_LeftLightImage;

    [SerializeField] Image m_RightLightImage;

    /// <summary>
    /// Assigned in OnInit from the minigame database; supplies the scene prefab, steering limits,
    /// reverse power and the turn-light threshold.
    /// </summary>
    private DriveTestGame gameConfig;
    private GameObject gameScene;
    private Camera gameSceneCam;
    private CarSteering carSteering;
    public Transform FirstFinishArea;
    private Transform secondAllin;

    private Transform bottomAllin;

    private Transform counTransform;

    private Transform countDownAreaTrans;

    private Transform examTestTrans;

    private Transform allPassTrans;
    private SpriteRenderer parkAreaLight;

    AudioManager audioManager;
    AudioPlayer engineAudioPlayer;
    AudioPlayer turnSignalAudioPlayer;
    AudioPlayer backUpAudioPlayer;
    SpriteAtlas iconAtlas;
    /// <summary>
    /// Must complete before InitGame and StartProcedure, because every scene object they use is
    /// located here by fixed child path; Transform.Find returns null for a renamed child, so the
    /// chained GetComponent calls would throw.
    /// </summary>
    private async UniTask LoadGameScenePrefab()
    {
        gameScene = await Addressables.InstantiateAsync(gameConfig.GameScenePrefab).ToUniTask();
        counTransform = gameScene.transform.Find("CarReciprocal");
        countDownAreaTrans = gameScene.transform.Find("Walls/CountDownArea");
        examTestTrans = gameScene.transform.Find("Walls/ExamTest");
        allPassTrans = gameScene.transform.Find("ProcedureCheckRoot/AllPass");
        parkAreaLight = gameScene.transform.Find("ParkAreaLight").GetComponent<SpriteRenderer>();
        FirstFinishArea = gameScene.transform.Find("ProcedureCheckRoot/FirstFinishArea");
        secondAllin = gameScene.transform.Find("ProcedureCheckRoot/SecondAllin");
        bottomAllin = secondAllin.Find("BottomAllin");
        gameSceneCam = gameScene.transform.Find("Camera").GetComponent<Camera>();
        carSteering = gameScene.transform.Find("Car").GetComponent<CarSteering>();
        carSteering.SetGameOverCallback(OnGameOver);
        // 1080 by 2220 RGBA8 target with a 24-bit depth buffer in sRGB, taken from Unity's
        // temporary render texture pool.
        var rtDesc = new RenderTextureDescriptor(1080, 2220, UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm, 24);
        rtDesc.sRGB = true;
        gameSceneCam.targetTexture = RenderTexture.GetTemporary(rtDesc);
        await UniTask.WaitForEndOfFrame();
        m_GameViewRawImage.texture = gameSceneCam.targetTexture;
        await UniTask.WaitForEndOfFrame();
        // Resets the controls: the engine icon shows off, and the bling image stays active at
        // alpha 0 so EngineBtnAnim can fade it in. The tip board returns to full size at the
        // centre, hidden.
        SetEngineBtnSprite(false);
        m_EngineBlingImage.SetColorAlpha(0);
        m_EngineBlingImage.gameObject.SetActive(true);
        m_TipBoardRectTransform.localScale = Vector3.one;
        m_TipBoardRectTransform.anchoredPosition = Vector2.zero;
        m_TipBoardCanvasGroup.alpha = 0;
    }

    /// <summary>
    /// Takes three separate audio players so engine, turn-signal and reverse sounds can play at the
    /// same time. Each pedal trigger is given the other trigger. The brake drives the car with
    /// gameConfig.BackCarPoswer and the gas with 1.
    /// </summary>
    private void InitGame()
    {
        audioManager.StopBGMusic();
        engineAudioPlayer = audioManager.GetAudioPlayer();
        turnSignalAudioPlayer = audioManager.GetAudioPlayer();
        backUpAudioPlayer = audioManager.GetAudioPlayer();
        CustomHelper.MonoBridge.TouchEffectContrl.EffectSwitch(false);
        carSteering.SetConfig(gameConfig);
        var smallZhen = carSteering.transform.parent.Find("Kuang/SmallZhen");
        m_BreakCarMoveTrigger.Init(false, carSteering.SetGasPower, m_GasCarMoveTrigger, smallZhen, gameConfig.BackCarPoswer,engineAudioPlayer,backUpAudioPlayer);
        m_GasCarMoveTrigger.Init(true, carSteering.SetGasPower, m_BreakCarMoveTrigger, smallZhen, 1,engineAudioPlayer,backUpAudioPlayer);
        m_WheelRootCarTouch.SetWorkState(true);
        m_WheelRootCarTouch.maximumSteeringAngle = gameConfig.MaxSteeringAngle;
        m_WheelRootCarTouch.wheelReleasedSpeed = gameConfig.WheelReleasedSpeed;
        m_WheelRootCarTouch.SetWheelAngleCallback(carSteering.SetSteeringAmount);
        m_LeftLightImage.SetColorAlpha(0);
        m_RightLightImage.SetColorAlpha(0);
        m_WheelRootCarTouch.SetWheelAngleCallback(TurnLightCtrl);
        // Clears old listeners so that the first press is caught only by the OnClickAsync await in
        // StartProcedure.
        m_StartEngineButton.onClick.RemoveAllListeners();
    }
    /// <summary>
    /// Each await blocks the next stage, so the exam stages run strictly in sequence and are driven
    /// by flags and callbacks from carSteering.
    /// </summary>
    async UniTask StartProcedure()
    {
        await ShowBroadRaycast("考生10023，" + LifePlayer.SelfPlayer.FullName + "，开始考试，请发动车辆");
        Debug.Log("按钮呼吸动画");
        EngineBtnAnim().Forget();
        m_StartEngineButton.enabled = true;
        await m_StartEngineButton.OnClickAsync();
        engineHoldSource = new CancellationTokenSource();
        EngineStartSfx(engineHoldSource).Forget();
        // The first touch on the gas cancels engineHoldSource, which ends the EngineStartSfx chain
        // started just above.
        m_GasCarMoveTrigger.SetFirstTouchCallback(() => { engineHoldSource.SafeCancel(); });
        m_StartEngineButton.enabled = false;
        m_EngineBlingImage.gameObject.SetActive(false);
        engineBtnAnimSource.SafeCancel();
        SetEngineBtnSprite(true);
        m_GasCarMoveTrigger.SetGasSfxEnabel();
        m_BreakCarMoveTrigger.SetGasSfxEnabel();
        // Two seconds after start, the same button becomes an engine-off switch; pressing it calls
        // EngineSwitch(false), which fails the exam.
        Delay(2, () =>
               {
                   m_StartEngineButton.enabled = true;
                   CustomHelper.AddListenerWithAudio(m_StartEngineButton, () =>
                   {
                       m_StartEngineButton.enabled = false;
                       EngineSwitch(false);
                   });
               }).Forget();
        await EngineStartAnim();
        Debug.Log("启动完成");
        EngineSwitch(true);
        GasTriggerBling().Forget();
        ParkAreaAnim().Forget();
        await ShowBroadRaycast("请按路线行驶，前往倒车入库考试区域");
        // Clears the flag before showing the area so that a leftover true from earlier cannot skip
        // this stage.
        carSteering.CurProcessFinish = false;
        FirstFinishArea.gameObject.SetActive(true);
        await UniTask.WaitUntil(() => carSteering.CurProcessFinish);
        await ShowBroadRaycast("在指定区域完成倒车入库，并停留3秒");
        coutDownFinish = false;
        FirstFinishArea.gameObject.SetActive(false);
        carSteering.CurProcessFinish = false;
        secondAllin.gameObject.SetActive(true);
        // carSteering decides when to call these; StartCountDown ignores repeat starts, and
        // StopCountDown cancels a running countdown.
        carSteering.SetStopCoutdownCallback(StopCountDown);
        carSteering.SetStartCoutdownCallback(() =>
        {
            StartCountDown().Forget();
        });
        // Continues only after a StartCountDown run completes its full five seconds without being
        // stopped.
        await UniTask.WaitUntil(() => coutDownFinish);
        countDownAreaTrans.gameObject.SetActive(false);
        examTestTrans.gameObject.SetActive(true);
        await UniTask.Delay(10);
        // The counter lets only the first position-check callback run OnCheckPos; any later call
        // is ignored.
        var time = 0;
        carSteering.SetCheckPosOKCallback((b,str) => {
            if (time == 0)
            {
                OnCheckPos(b, str).Forget();
                time++;
            }
        });
    }

    /// <summary>
    /// Returns at once if a countdown is already running or has finished. Otherwise it waits 2
    /// seconds, shows the counter for 3 more, then sets coutDownFinish, for 5 seconds in total. If
    /// StopCountDown cancels within that window, the Delay throws, the task ends and coutDownFinish
    /// stays false until the next start.
    /// </summary>
    async UniTask StartCountDown()
    {
        if (startCountSource.CheckRuning()|| coutDownFinish)
        {
            return;
        }
        startCountSource.SafeCancel();
        startCountSource = new CancellationTokenSource();
        await UniTask.Delay(TimeSpan.FromSeconds(2), cancellationToken: startCountSource.Token);
        Debug.Log("开始计时");
        counTransform?.gameObject.SetActive(true);
        await UniTask.Delay(TimeSpan.FromSeconds(3), cancellationToken: startCountSource.Token);
        Debug.Log("计时结束");
        counTransform?.gameObject.SetActive(false);
        coutDownFinish = true;
    }

    /// <summary>
    /// Does nothing when no countdown is running, so repeated stop calls are harmless.
    /// </summary>
    void StopCountDown()
    {
        if (startCountSource.CheckRuning())
        {
            Debug.Log("终止计时");
            counTransform.gameObject.SetActive(false);
            startCountSource.SafeCancel();
        }
    }

    bool ParkCarComplete = false;

    /// <summary>
    /// Reset in StartProcedure before the parking stage; set only at the end of an uninterrupted
    /// StartCountDown.
    /// </summary>
    bool coutDownFinish;

    /// <summary>
    /// Swaps the exam markers for the AllPass marker in either case. A failed check goes straight
    /// to OnGameOver with the car's reason. A pass shows a return-to-start prompt and arms the
    /// final pass callback.
    /// </summary>
    async UniTask OnCheckPos(bool result, string failReaseon)
    {
        examTestTrans.gameObject.SetActive(false);
        bottomAllin.gameObject.SetActive(false);
        allPassTrans.gameObject.SetActive(true);
        if (!result)
        {
            OnGameOver(failReaseon);
        }
        else
        {
            await ShowBroadRaycast("已完成倒车入库项目，请驶离考场，返回起点");
            carSteering.SetGamePassCallback(async () => {
                // Records a passed test, then turns the engine off with inGame false so that
                // EngineSwitch does not treat it as a violation and call OnGameOver.
                LifePlayer.DriveTestFinish(LifePlayer.SelfPlayer, result);
                m_StartEngineButton.enabled = false;
                EngineSwitch(false,false);
                await ShowBroadRaycast("考生10023，" + LifePlayer.SelfPlayer.FullName + "，考试已完成，成绩优异");
                CoreHotFix.UI.CloseAll(true);
                CoreHotFix.UI.Open<TopInfoPanel>(OpenMode.Cover, null, (infoPanel) => {
                    CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch, null, (panel) => {
                        // Runs only after MainCanvasPanel has opened: records the test time for
                        // achievements and re-checks that task.
                        App.Make<AchivementTaskCenter>().DriveTestTime.Record();
                        App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.DriveTestTime);
                        string content = "考生10023，" + LifePlayer.SelfPlayer.FullName + "，考试完成，成绩达标，授予机动车驾驶执照，望日后严格遵守交通规则，安全行驶";
                        DialogFactory.Dialog(EnumDialogType.Alert).SetTitle(Constant.LocStr.DriveTestCenter).AddText(content).Show(sfxAudio: EnumSfxAudio.Trumpet);
                        Life.CurrentLife.HistoryRecordAdd("考试完成，成绩达标，我被授予机动车驾驶执照");
                        // After one second the scene instance is released, then one frame later
                        // this panel, the same teardown as OnGameOver.
                        Delay(1, async () =>
                        {
                            Addressables.ReleaseInstance(gameScene);
                            await UniTask.DelayFrame(1);
                            CoreHotFix.UI.Release<DriveTestPanel>();
                        }).Forget();
                    });
                });
            });
        }
    }

    /// <summary>
    /// Pushes the engine state to the car and both pedal triggers. Switching off while inGame is
    /// true, the default, fails the exam.
    /// </summary>
    void EngineSwitch(bool start,bool inGame= true)
    {
        carSteering.IsEngineStart = start;
        m_BreakCarMoveTrigger.OnEngineStateChange(start);
        m_GasCarMoveTrigger.OnEngineStateChange(start);
        if (!start&&inGame)
        {
            OnGameOver("考试过程中违规关闭发动机");
        }
    }
    CancellationTokenSource engineHoldSource;
    /// <summary>
    /// Fades the bling to 1 and back to 0.2, each step 0.5 seconds with OutCubic easing. It loops
    /// until StartProcedure cancels engineBtnAnimSource after the first press.
    /// </summary>
    async UniTask EngineBtnAnim()
    {
        engineBtnAnimSource.SafeCancel();
        engineBtnAnimSource = new CancellationTokenSource();
        while (true)
        {
            await m_EngineBlingImage.DOFade(1, 0.5f).SetEase(Ease.OutCubic).ToUniTask(cancellationToken: engineBtnAnimSource.Token);
            await m_EngineBlingImage.DOFade(0.2f, 0.5f).SetEase(Ease.OutCubic).ToUniTask(cancellationToken: engineBtnAnimSource.Token);
        }
    }
    /// <summary>
    /// One source per cancellable task; each starter cancels and replaces only its own field.
    /// </summary>
    CancellationTokenSource startCountSource, engineBtnAnimSource, gasTriggerSource, parkAreaAnim, broadRaycastSource, leftLightSource, rightLightSource;

    /// <summary>
    /// Shakes the car scale for 1.5 seconds at strength 0.05 while FrontLightBling runs alongside
    /// it.
    /// </summary>
    async UniTask EngineStartAnim()
    {
        carSteering.FrontLight.gameObject.SetActive(true);
        FrontLightBling().Forget();
        await (carSteering.transform.DOShakeScale(1.5f, 0.05f)).ToUniTask();
    }
    /// <summary>
    /// Two on/off cycles of 0.25 seconds each, one second in total, leaving the front light off.
    /// </summary>
    async UniTask FrontLightBling()
    {
        for (int i = 0; i < 2; i++)
        {
            carSteering.FrontLight.gameObject.SetActive(true);
            await UniTask.Delay(TimeSpan.FromSeconds(0.25));
            carSteering.FrontLight.gameObject.SetActive(false);
            await UniTask.Delay(TimeSpan.FromSeconds(0.25));
        }
    }
    /// <summary>
    /// Alternates the gas highlight between alpha 0 and 1 every 0.5 seconds.
    /// SuppressCancellationThrow returns true once the watcher cancels, and the light is then left
    /// fully lit.
    /// </summary>
    async UniTask GasTriggerBling()
    {
        StopGasTriggerBling().Forget();
        gasTriggerSource.SafeCancel();
        gasTriggerSource = new CancellationTokenSource();
        while (true)
        {

            if (await m_GasLightImage.DOFade(0, 0.5f).ToUniTask(cancellationToken: gasTriggerSource.Token).SuppressCancellationThrow())
            {
                m_GasLightImage.SetColorAlpha(1);
                break;
            }
            if (await m_GasLightImage.DOFade(1, 0.5f).ToUniTask(cancellationToken: gasTriggerSource.Token).SuppressCancellationThrow())
            {
                m_GasLightImage.SetColorAlpha(1);
                break;
            }
        }
    }
    /// <summary>
    /// Polls every frame until the gas trigger reports a touch, then stops the blinking.
    /// </summary>
    async UniTask StopGasTriggerBling()
    {
        await UniTask.WaitUntil(()=>m_GasCarMoveTrigger.IsTouchDown);
        gasTriggerSource.SafeCancel();
    }

    /// <summary>
    /// Same pattern as GasTriggerBling, but cancellation hides the park-area light instead of
    /// leaving it on; the stop comes from carSteering.CloseParkAreaAnim.
    /// </summary>
    async UniTask ParkAreaAnim()
    {
        StopParkAreaAnimCheck().Forget();
        parkAreaAnim.SafeCancel();
        parkAreaAnim = new CancellationTokenSource();
        parkAreaLight.gameObject.SetActive(true);
        while (true)
        {

            if (await parkAreaLight.DOFade(0, 0.5f).ToUniTask(cancellationToken: parkAreaAnim.Token).SuppressCancellationThrow())
            {
                parkAreaLight.gameObject.SetActive(false);
                break;
            }
            if (await parkAreaLight.DOFade(1, 0.5f).ToUniTask(cancellationToken: parkAreaAnim.Token).SuppressCancellationThrow())
            {
                parkAreaLight.gameObject.SetActive(false);
                break;
            }
        }
    }
    async UniTask StopParkAreaAnimCheck()
    {
        await UniTask.WaitUntil(() => carSteering.CloseParkAreaAnim);
        parkAreaAnim.SafeCancel();
    }
    

    /// <summary>
    /// Shows the label at full size in the centre for 2 seconds, fades it out over 0.5 seconds,
    /// then puts it back at alpha 1 at 0.8 scale, 373 units lower. The message therefore stays on
    /// screen as a smaller banner. Each call cancels the previous call's token.
    /// </summary>
    async UniTask ShowBroadRaycast(string label)
    {
        broadRaycastSource.SafeCancel();
        broadRaycastSource = new CancellationTokenSource();
        m_TipLabelTextMeshProUGUI.text = label;
        m_TipBoardRectTransform.localScale = Vector3.one;
        m_TipBoardRectTransform.anchoredPosition = Vector2.zero;
        m_TipBoardCanvasGroup.alpha = 1;
        await UniTask.Delay(TimeSpan.FromSeconds(2), cancellationToken: broadRaycastSource.Token);
        await m_TipBoardCanvasGroup.DOFade(0, 0.5f);
        m_TipBoardRectTransform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        m_TipBoardRectTransform.anchoredPosition = new Vector2(0, -373);
        m_TipBoardCanvasGroup.alpha = 1;
    }

    /// <summary>
    /// Called with the wheel amount. Beyond the gameConfig threshold, a positive value starts the
    /// right signal and a negative one the left, closing the other side first. A signal already
    /// running is not restarted. For example, with a threshold of 0.3: 0.5 starts right, -0.5
    /// switches to left, and 0.1 stops the sound and both lights.
    /// </summary>
    void TurnLightCtrl(float value)
    {
        if (Mathf.Abs(value) > gameConfig.TurnLightOpenPercent)
        {
            if (value > 0)
            {
                if (!rightLightSource.CheckRuning())
                {
                    CloseLeftLight();
                    rightLightSource = new CancellationTokenSource();
                    TurnLightAnim(m_RightLightImage, carSteering.TurnRightLight, rightLightSource).Forget();
                }
            }
            else if (value < 0)
            {
                if (!leftLightSource.CheckRuning())
                {
                    CloseRightLight();
                    leftLightSource = new CancellationTokenSource();
                    TurnLightAnim(m_LeftLightImage, carSteering.TurnLeftLight, leftLightSource).Forget();
                }
            }
        }
        else
        {
            turnSignalAudioPlayer.Stop().Forget();
            CloseLeftLight();
            CloseRightLight();
        }
    }
    /// <summary>
    /// Starts the signal sound, then keeps the car light on while the UI light fades in and off
    /// while it fades out, one second per cycle. On cancellation both lights are turned off and the
    /// image alpha is set to 0.
    /// </summary>
    async UniTask TurnLightAnim(Image light, Transform carLight, CancellationTokenSource source)
    {
        turnSignalAudioPlayer.Play(EnumCarDriveAudio.Driver_Exam_TurnSignal).Forget();
        while (true)
        {
            carLight.gameObject.SetActive(true);
            if (await light.DOFade(1, 0.5f).ToUniTask(cancellationToken: source.Token).SuppressCancellationThrow())
            {
                carLight.gameObject.SetActive(false);
                light.SetColorAlpha(0);
                break;
            }
            carLight.gameObject.SetActive(false);
            if (await light.DOFade(0, 0.5f).ToUniTask(cancellationToken: source.Token).SuppressCancellationThrow())
            {
                carLight.gameObject.SetActive(false);
                light.SetColorAlpha(0);
                break;
            }
        }
    }

    /// <summary>
    /// Cancels the left signal task and clears its image at once, without waiting for the running
    /// fade to stop.
    /// </summary>
    void CloseLeftLight()
    {
        leftLightSource.SafeCancel();
        m_LeftLightImage.SetColorAlpha(0);
    }
    void CloseRightLight()
    {
        rightLightSource.SafeCancel();
        m_RightLightImage.SetColorAlpha(0);
    }
    void SetEngineBtnSprite(bool on)
    {
        m_StartEngineImage.sprite = iconAtlas.GetSprite(on ? "EngineOn" : "EngineOff");
    }
    /// <summary>
    /// Records a failed test and reopens the top and main panels. It then shows an alert containing
    /// the reason, which is also written to the life history. The scene and this panel are released
    /// a second later, as on the pass path.
    /// </summary>
    void OnGameOver(string reason)
    {
        LifePlayer.DriveTestFinish(LifePlayer.SelfPlayer, false);
        CoreHotFix.UI.CloseAll(true);
        CoreHotFix.UI.Open<TopInfoPanel>(OpenMode.Cover, null, (infoPanel) => {
            CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch, null, (panel) => {
                string content = "考生10023，" + LifePlayer.SelfPlayer.FullName + "，" + reason + "，考试失败，成绩不合格";
                DialogFactory.Dialog(EnumDialogType.Alert).SetTitle(Constant.LocStr.DriveTestCenter).AddText(content).Show(sfxAudio: EnumSfxAudio.Trumpet);
                Life.CurrentLife.HistoryRecordAdd(content);
                Delay(1, async () =>
               {
                   Addressables.ReleaseInstance(gameScene);
                   await UniTask.DelayFrame(1);
                   CoreHotFix.UI.Release<DriveTestPanel>();
               }).Forget();
            });
        });
    }

    /// <summary>
    /// Called from OnClose; stops the looping tasks, disables the wheel and detaches the render
    /// texture before deactivating the scene. It also cancels the pedal sources, puts the three
    /// audio players on standby and resumes background music.
    /// </summary>
    void EndProcess()
    {
        parkAreaAnim.SafeCancel();
        gasTriggerSource.SafeCancel();
        broadRaycastSource.SafeCancel();
        m_WheelRootCarTouch.SetWorkState(false);
        CloseLeftLight();
        CloseRightLight();
        m_GameViewRawImage.texture = null;
        gameScene.SetActive(false);
        m_GasCarMoveTrigger.CancelAllSourceWhenDestroy();
        m_BreakCarMoveTrigger.CancelAllSourceWhenDestroy();
        engineAudioPlayer?.Stanby();
        turnSignalAudioPlayer?.Stanby();
        backUpAudioPlayer?.Stanby();
        audioManager.PlayBGMusic(false);
    }
    /// <summary>
    /// Has no cancellation token, so the callback still runs after the delay even if the panel has
    /// closed in the meantime.
    /// </summary>
    async UniTask Delay(float time, Action callback)
    {
        await UniTask.Delay(TimeSpan.FromSeconds(time));
        callback?.Invoke();
    }
    /// <summary>
    /// Plays the start clip and then the loop clip on the engine player. The shared source lets the
    /// first gas touch cut either clip.
    /// </summary>
    async UniTask EngineStartSfx(CancellationTokenSource source)
    {
        await engineAudioPlayer.Play(EnumCarDriveAudio.Driver_Exam_EngineStart, null, 1, source);
        await engineAudioPlayer.Play(EnumCarDriveAudio.Driver_Exam_EngineLoop, null, 1, source);
    }
}
}
