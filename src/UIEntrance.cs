/*
 * Drives the game's startup screen, and afterwards handles game-wide events. Launcher sets a
 * screen margin and starts LoadRule. LoadRule shows a loading overlay, starts the anti-addiction
 * check, initialises systems and assets, and preloads either the saved player's panels or the
 * new-life panel. Database load notifications reach LoadResNotify, which tweens the overlay's
 * progress visuals through LoadProgressAnim until AnimEnded is set. The overlay is removed only
 * after three things hold: the panels are open, the animation has ended and the anti-addiction
 * callback has set PlayerCanEnterGame. Handlers registered in the constructor open dialogs and
 * panels for company offers, deaths, new lives and returns to the main panel.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using HotFixUIForm;
using Newtonsoft.Json;
using Plugins.AntiAddictionUIKit;
using SecondLife.API;
using SecondLife.CatlibBridge;
using SecondLife.Data;
using SecondLife.Data.DailySign;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifeStarCareer;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.Systems;
using SecondLife.UI;
using System;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.Localization;
using Wingjoy.Framework.Runtime.Splash;
using static Wingjoy.Framework.Runtime.CoreMain;
using WingjoyEventSource.Runtime.API;
using EventArgs = System.EventArgs;
using Image = UnityEngine.UI.Image;
using Random = System.Random;

/// <summary>
/// 测试热更
/// </summary>
public class UIEntrance : WingjoyFrameworkHotFixComponent
{
    /// <summary>
    /// 进度文本
    /// </summary>
    private TextMeshProUGUI progressText;

    #region 进度动画改造

    /// <summary>
    /// These overlay objects are found in LoadRule and used by LoadProgressAnim and the new-life
    /// handlers, so they must be assigned before the first load notify or InitNewGame event
    /// arrives.
    /// </summary>
    private GameObject LifeDescObject;
    private GameObject CloudBeat_FX;
    private Transform starRoot;
    private Material material;
    private RectTransform rectTransform;
    /// <summary>
    /// The progress value, from 0 to 1, that the last tween was aimed at. The next notify tweens
    /// from here, not from the value currently on screen.
    /// </summary>
    private float TargetResPercent;
    /// <summary>
    /// Token source of the running progress tween. It is replaced on each notify so only the newest
    /// tween drives the visuals.
    /// </summary>
    private CancellationTokenSource CancellationSource;

    /// <summary>
    /// Resolved from the container on every access. LoadRule reads PlayerID from it twice.
    /// </summary>
    private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();

    #endregion

    /// <summary>
    /// Set true by the anti-addiction callback for the result codes that allow play. LoadRule keeps
    /// the overlay up while it is false.
    /// </summary>
    public bool PlayerCanEnterGame;
    /// <summary>
    /// Panel inside the loading overlay that ShowAntiInfo uses for blocking notices. It stays
    /// hidden until a notice is needed.
    /// </summary>
    private GameObject AntiPanel;

    /// <summary>
    /// Set once the progress animation reaches 0.99 and never reset here. It is one of the three
    /// conditions LoadRule waits on.
    /// </summary>
    private bool AnimEnded { get; set; }

    /// <summary>
    /// Registers every handler with the event dispatcher at construction, so events raised during
    /// startup reach this object as soon as it exists.
    /// </summary>
    public UIEntrance()
    {
        var eventDispatcher = App.Make<CatLib.EventDispatcher.IEventDispatcher>();
        eventDispatcher.AddListener(PlayerSystem.InitGame, InitNewGame);
        eventDispatcher.AddListener(PlayerSystem.InitGameDone, InitNewGameDone);
        eventDispatcher.AddListener(SecondLife.CatlibBridge.Main.GraduateEvent, AskJob);
        eventDispatcher.AddListener(Constant.LocStr.BigCompanyOrderContractData, ShowOrderContract);
        eventDispatcher.AddListener(Constant.LocStr.BigCompanyGrowArrange, ShowGrowArrange);
        eventDispatcher.AddListener(Constant.LocStr.BigCompanyCoStage, ShowCoStage);
        eventDispatcher.AddListener(Constant.LocStr.BigCompanyParty, ShowCompanyParty);

        eventDispatcher.AddListener(DatabaseInitSystem.LoadNotify, LoadResNotify);
        eventDispatcher.AddListener(LifePlayer.OtherDeathEvent, OtherDead);
        eventDispatcher.AddListener(Life.OpenBagPanel, OpenBagPanel);
        eventDispatcher.AddListener(Life.OpenLotteryPanel, OpenLotteryPanel);
        eventDispatcher.AddListener(Life.OpenRelationshipPanel, OpenRelationshipPanel);
        eventDispatcher.AddListener(Life.PutTapSorce, PutTapSocre);
        eventDispatcher.AddListener(Life.BackToMainPanel, OpenBackToMainPanel);
        eventDispatcher.AddListener(Life.SingTestBackToMain, SingTestBackToMain);
        eventDispatcher.AddListener(Life.DanceTestBackToMain, DanceTestBackToMain);
        eventDispatcher.AddListener(Life.SignRaceContractBackToMain, SignRaceContractBackToMain);

        AnimEnded = false;
        TargetResPercent = 0f;
    }


    #region 进度动画

    /// <summary>
    /// 加载进度动画
    /// </summary>
    /// <param name="progress"></param>
    private void LoadProgressAnim(float progress)
    {
        // P1 formats with one decimal place, so 0.35 shows as 35.0% in the current culture's
        // format.
        progressText.SetText(progress.ToString("P1"));
        // Each tenth of progress maps to one star. At 0.35 the index is 3 and Star3 is hidden. At
        // 1.0 the index is 10, and no star is looked up.
        int activeStarChildIndex = (int)(progress * 10);
        if (activeStarChildIndex < 10)
        {
            starRoot.Find($"Star{activeStarChildIndex}").gameObject.SetActive(false);
        }

        // Slides the cloud effect from x = -400 at 0 to 400 at 1. At 0.35 it sits at -120.
        rectTransform.localPosition = new Vector3(-400 + 800 * progress,
            rectTransform.localPosition.y, 0);
        // Drives the overlay material's shader float from -0.49 at 0 to 1.51 at 1. At 0.35 it is
        // 0.21.
        material.SetFloat("Vector1_A73E5C72", progress * 2 - 0.49f);
        // Any value from 0.99 up marks the animation as finished.
        if (progress >= 0.99f)
        {
            AnimEnded = true;
        }
    }

    /// <summary>
    /// 加载进度改变回调
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void LoadResNotify(object sender, EventArgs args)
    {
        // The sender carries the new overall progress as a boxed float, and the cast fails if it
        // is anything else.
        float LastResPercent = TargetResPercent;
        TargetResPercent = (float)sender;

        if (CancellationSource != null)
        {
            // Cancelling the older tween stops it from writing values that would fight the new
            // one.
            CancellationSource?.SafeCancel();
            CancellationSource = null;
        }

        CancellationSource = new CancellationTokenSource();

        // The duration is five seconds per full unit of progress, so going from 0.2 to 0.6 takes 2
        // seconds. Each tween starts from the previous target, so a notify arriving mid-tween
        // jumps the visuals to that value.
        DOTween.To(LoadProgressAnim, LastResPercent, TargetResPercent, 5 * (TargetResPercent - LastResPercent))
            .WithCancellation(CancellationSource.Token);
    }

    #endregion

    /// <summary>
    /// Runs when a new life finishes initialising. It opens the top info panel, then the main panel
    /// inside that panel's callback. The description fades out only after it has faded in and the
    /// main panel has loaded.
    /// </summary>
    private async void InitNewGameDone(object sender, EventArgs args)
    {
        bool panelLoaded = false;

        UI.Open<TopInfoPanel>(OpenMode.Cover, null, panel =>
        {
            UI.Open<MainCanvasPanel>(OpenMode.Cover, null, p => { panelLoaded = true; });
        });
        var Desc = LifeDescObject.transform.Find("Desc").GetComponent<TextMeshProUGUI>();

        // WhenAll waits for both the one-second fade-in and the panel callback, so the description
        // stays up for at least a second even if the panels load at once.
        await UniTask.WhenAll(
            Desc.DOFade(1, 1).ToUniTask(),
            UniTask.WaitUntil(() => panelLoaded));
        // The CanvasGroup fade covers the whole object. InitNewGame resets its alpha to 1 for the
        // next life.
        await LifeDescObject.GetComponent<CanvasGroup>().DOFade(0, .3f);
        LifeDescObject.SetActive(false);
    }

    /// <summary>
    /// Resets the screen for a fresh life. The sender is a boxed bool that decides whether the top
    /// and main panels open straight away.
    /// </summary>
    private void InitNewGame(object sender, EventArgs args)
    {
        LifeDescObject.SetActive(true);
        LifeDescObject.GetComponent<CanvasGroup>().alpha = 1;
        bool showEducation = (bool)sender;
        // Unlocks the main panel, then tears down every form, life event listener and model, so
        // nothing from the previous life remains before the new one starts.
        UI.SendUIMessage("ChangeMainLock", false);
        UI.CloseAll(true);
        UI.ReleaseAll(true);
        CustomHelper.LifeEventDispatcherClear();
        ModelFactory.ClearAllModels();
        if (showEducation)
        {
            UI.Open<TopInfoPanel>(OpenMode.Cover, null,
                (panel => { UI.Open<MainCanvasPanel>(OpenMode.Cover, null, null); }));
        }

        // Picks a random opening line from the description database and fades it in from zero over
        // one second. InitNewGameDone later waits on a matching fade.
        var desc = LifeDescObject.transform.Find("Desc").GetComponent<TextMeshProUGUI>();
        desc.alpha = 0;
        var dataBase = DatabaseSet.GetDatabase<DescriptionDatabase>();
        desc.text = dataBase.StartNewLifeDescList.GetRandomElement();
        desc.DOFade(1, 1f);
    }

    /// <summary>
    /// 询问出路
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void AskJob(object sender, EventArgs args)
    {
        // The main panel is fetched when the event fires and captured by the Yes option. That
        // option hides the player model and waits for the fade before switching to the
        // company-choice panel.
        var mainPanel = UI.Get<MainCanvasPanel>();
        DialogFactory.Dialog()
            .SetTitle(Loc.GS("[Event.Note]"))
            .AddText(Loc.GS("[Career.FindJobNow]"))
            .AddOption(Constant.LocStr.Yes, async () =>
            {
                mainPanel.HidePlayerModel();
                await UIAnim.HideFade(mainPanel.GameObject);

                UI.Open<TalentMarketChooseCompanyPanel>(OpenMode.TopSwitch, null, null);
            })
            .AddOption(Constant.LocStr.LetMeThink)
            .Show(sfxAudio: EnumSfxAudio.Ring);
    }

    /// <summary>
    /// 出路界面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void ShowOrderContract(object sender, EventArgs args)
    {
        // The event name doubles as the key under which the current life stores the pending offer.
        // Handler and storage must therefore keep using the same constant.
        var ConfirmJobOrderStr = Life.CurrentLife.GetTriggerBehaviorUserData(Constant.LocStr.BigCompanyOrderContractData);
        // The stored trigger data is JSON of this type.
        // Choosing the decline option clears the stored trigger.
        var confirmJobOrder = JsonConvert.DeserializeObject<ConfirmJobOrder>((string)ConfirmJobOrderStr);
        DialogFactory.Dialog(default, EnumDialogStyle.Survivor)
            .SetTitle("公司内部资源")
            .AddText(confirmJobOrder.Content)
            .AddOption("努力争取", () => { confirmJobOrder.TryGetOrder(LifePlayer.SelfPlayer); })
            .AddOption("算了，我没兴趣", () => { Life.CurrentLife.ClearTirggerBehavior(Constant.LocStr.BigCompanyOrderContractData); })
            .Show(EnumDialogPriorityType.High);
    }

    /// <summary>
    /// 公司培养界面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void ShowGrowArrange(object sender, EventArgs args)
    {
        // Follows the same pattern as the order offer: accepting runs Participate for the player,
        // and declining clears the stored trigger.
        var growArrangeStr = Life.CurrentLife.GetTriggerBehaviorUserData(Constant.LocStr.BigCompanyGrowArrange);
        var growArrange = JsonConvert.DeserializeObject<GrowArrange>((string)growArrangeStr);
        DialogFactory.Dialog(default, EnumDialogStyle.Survivor)
            .SetTitle("公司培养")
            .AddText(growArrange.Content)
            .AddOption("参与课程", () => { growArrange.Participate(LifePlayer.SelfPlayer); })
            .AddOption("算了，我没兴趣", () => { Life.CurrentLife.ClearTirggerBehavior(Constant.LocStr.BigCompanyGrowArrange); })
            .Show(EnumDialogPriorityType.High);
    }

    /// <summary>
    /// 内部合作界面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void ShowCoStage(object sender, EventArgs args)
    {
        var starNPCStr = Life.CurrentLife.GetTriggerBehaviorUserData(Constant.LocStr.BigCompanyCoStage);
        var starNPC = JsonConvert.DeserializeObject<StarNPC>((string)starNPCStr);
        // The NPC's model data feeds the head image shown under the title.
        var playerModelData = new ModelData(starNPC);
        DialogFactory.Dialog(default, EnumDialogStyle.Survivor)
            .SetTitle("内部合作")
            .AddText(starNPC.Content)
            .AddHeadRawImageAfterTitle(playerModelData)
            .AddOption("同意合作", () => { starNPC.CooperateStage(LifePlayer.SelfPlayer); })
            .AddOption("算了，我没兴趣", () => { Life.CurrentLife.ClearTirggerBehavior(Constant.LocStr.BigCompanyCoStage); })
            .Show(EnumDialogPriorityType.High);
    }

    /// <summary>
    /// 公司周年界面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void ShowCompanyParty(object sender, EventArgs args)
    {
        // The fee is shown as Money times 10000, so a Money of 2 reaches MoneyFormat as 20000.
        // Both options call GoParty, only attending passes true, and neither clears the stored
        // trigger here.
        var companyPartStr = Life.CurrentLife.GetTriggerBehaviorUserData(Constant.LocStr.BigCompanyParty);
        var companyPart = JsonConvert.DeserializeObject<CompanyPartData>((string)companyPartStr);
        DialogFactory.Dialog(default, EnumDialogStyle.Survivor)
            .SetTitle("周年晚会")
            .AddText(companyPart.Content)
            .AddOption($"盛装出席({CustomHelper.MoneyFormat(companyPart.Money * 10000)})", () => { companyPart.GoParty(LifePlayer.SelfPlayer, true); })
            .AddOption("算了，我没兴趣", () => { companyPart.GoParty(LifePlayer.SelfPlayer); })
            .Show(EnumDialogPriorityType.High);
    }

    private void OtherDead(object sender, EventArgs args)
    {
        // The sender is a DeadInfo. The dead player is looked up by its ID so the dialog can use
        // that player's title, photo and text.
        var deadInfo = (LifePlayer.DeadInfo)sender;
        var deadPlayer = App.Make<IRepository>().Get<LifePlayer>(deadInfo.DeadID);
        // The death text enters the life history before the dialog shows, so it is recorded
        // whichever option is chosen.
        Life.CurrentLife.HistoryRecordAdd(deadPlayer.DeadContent);
        DialogFactory.Dialog(default, EnumDialogStyle.Funeral)
            .SetTitle(deadPlayer.DeadTitle)
            .AddDeadPhoto(deadPlayer)
            .AddText(deadPlayer.DeadContent, closeAutoAfterTypeWord: false)
            .AddOption(Loc.GS("[Death.Join]"), () => { LifePlayer.HandleFuneral(true, deadInfo.DeadAppellation, deadInfo.DeadID); })
            .AddOption(Loc.GS("[Death.Refuse]"), () => { LifePlayer.HandleFuneral(false, deadInfo.DeadAppellation, deadInfo.DeadID); })
            .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.Ring, true);
    }

    private void OpenBagPanel(object sender, System.EventArgs args)
    {
        UI.Open<BagPanel>();
    }

    private void OpenLotteryPanel(object sender, System.EventArgs args)
    {
        UI.Open<LotteryTicketStationPanel>();
    }

    private void OpenRelationshipPanel(object sender, System.EventArgs args)
    {
        UI.Open<RelationshipPanel>();
    }

    private void OpenBackToMainPanel(object sender, EventArgs args)
    {
        // Closes every open form before reopening the main panel, so it comes back on its own.
        UI.CloseAll();
        UI.Open<MainCanvasPanel>();
    }

    private void SingTestBackToMain(object sender, System.EventArgs args)
    {
        // The main panel opens before the test panel is released. DanceTestBackToMain uses the
        // same order.
        UI.Open<MainCanvasPanel>();
        UI.Release<SingTestPanel>();
    }

    private void DanceTestBackToMain(object sender, System.EventArgs args)
    {
        UI.Open<MainCanvasPanel>();
        UI.Release<DanceTestPanel>();
    }

    private void SignRaceContractBackToMain(object sender, System.EventArgs args)
    {
        // The identity button refresh message is sent before the forms close.
        UI.SendUIMessage("RefreshIdentityButton");
        UI.CloseAll();
        UI.Open<MainCanvasPanel>();
    }

    /// <summary>
    /// Put the tap score.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="args">Arguments.</param>
    private void PutTapSocre(object sender, System.EventArgs args)
    {
        // Asks for a review. OK calls CustomHelper.Jump2TapTap, and Cancel only closes the dialog.
        DialogFactory.Dialog()
            .SetTitle("给个好评！")
            .AddText("如果有什么建议或好的想法可以告诉我们！也可以去为我们助力哦！", closeAutoAfterTypeWord: false)
            .AddOption(Constant.LocStr.OK, () =>
            {
                CustomHelper.Jump2TapTap();
            })
            .AddOption(Constant.LocStr.Cancel)
            .Show(EnumDialogPriorityType.High);
    }

    /// <summary>
    /// Runs the startup sequence, launched from Launcher without being awaited. Each await keeps
    /// the steps in order, and panelLoaded is reused as the flag for two separate waits.
    /// </summary>
    private async void LoadRule()
    {
        bool panelLoaded = false;

        // Multi-touch is turned off here and nothing in this class turns it back on.
        Input.multiTouchEnabled = false;
        // Seeded from the clock ticks and used below to pick the overlay's fill method.
        var random = new Random((int)DateTime.Now.Ticks);

        var ruleAsset = await Addressables.LoadAssetAsync<GameObject>("Assets/Resource/Prefabs/UIItems/PleaseSeeThisRules.prefab");
        var rule = GameObject.Instantiate(ruleAsset);
        // The anti-addiction panel is found before TapTapAnit runs, because that method's callback
        // may show notices on it.
        AntiPanel = rule.transform.Find("Background/UIAdapter/AntiPanel").gameObject;
        AntiPanel.SetActive(false);
        TapTapAnit();

        // Puts the overlay on the UIEffect sorting layer at order 200 with the main camera, so it
        // draws over the game UI during loading.
        var canvas = rule.GetComponent<Canvas>();
        canvas.worldCamera = Camera.main;
        canvas.sortingLayerName = "UIEffect";
        canvas.sortingOrder = 200;
        rule.gameObject.SetActive(true);

        progressText = rule.transform.Find("Background/UIAdapter/Progress").GetComponent<TextMeshProUGUI>();
        CloudBeat_FX = rule.transform.Find("Background/UIAdapter/CloudBeat_FX").gameObject;
        starRoot = rule.transform.Find("Background/UIAdapter/StarRoot");


        rectTransform = CloudBeat_FX.GetComponent<RectTransform>();
        material = CloudBeat_FX.GetComponent<Image>().material;
        // Starts the shader float at 0. LoadProgressAnim takes it over on the first notify.
        material.SetFloat("Vector1_A73E5C72", 0);

        // The tip is hidden only when the language is zh_CN.
        if (Loc.Language == Language.zh_CN)
        {
            rule.transform.Find("Background/UIAdapter/Tip").gameObject.SetActive(false);
        }

        // Hides the splash object, if one exists, now that the overlay is showing.
        var splashAsset = UnityEngine.Object.FindObjectOfType<SplashComponent>()?.gameObject;
        splashAsset?.SetActive(false);

        // The description object is parented under the UI effect root and kept hidden until
        // InitNewGame shows it.
        var LifeDescPAsset = await Addressables.InstantiateAsync("Assets/Resource/Prefabs/UIItems/NewLifeDesc.prefab",
            SecondLife.Helper.CustomHelper.MonoBridge.UIEffectRoot, false, true);

        LifeDescObject = LifeDescPAsset;
        LifeDescObject.name = "LifeDescObject";
        LifeDescObject.SetActive(false);
        // System init and the local review photos are awaited in turn before deferred assets are
        // requested.
        await CatLib.App.Make<SecondLife.CatlibBridge.Main>().InitSystems();
        await App.Make<PhotoHelper>().GetLocalReviewPhotos();

        var mainIns = App.Make<SecondLife.CatlibBridge.Main>();

        mainIns.LoadDeferAssets();
        // Polls each frame until the deferred assets report as loaded.
        await UniTask.WaitUntil(() => mainIns.IsDeferAssetsLoaded);

        #region 随机进度条方向

        // Picks a random fill method and a matching fill origin for the overlay background, which
        // DOFillAmount empties at the end.
        var progress = rule.transform.Find("Background").GetComponent<Image>();
        var values = Enum.GetValues(typeof(Image.FillMethod));
        progress.fillMethod = (Image.FillMethod)values.GetValue(random.Next(values.Length));
        progress.fillOrigin = GetRandomFillOrigin(progress.fillMethod);

        #endregion
        panelLoaded = false;

        // A nonzero PlayerID means a saved player exists. In that case the top info and main
        // panels are preloaded, and the player model is reloaded first if the player is alive.
        // Otherwise the new-life panel is preloaded.
        if (Dashboard.PlayerID != 0)
        {
            UI.Load<TopInfoPanel>(
                null,
                async panel =>
                {
                    if (!LifePlayer.SelfPlayer.IsDead)
                    {
                        await ModelFactory.LoadPlayerModel(LifePlayer.SelfPlayer);
                        UI.SendUIMessage("ReInitMainModel");
                    }

                    UI.Load<MainCanvasPanel>(null, mainPanel => { panelLoaded = true; });
                }
            );
        }
        else
        {
            UI.Load<NewLifePanel>(null, p => { panelLoaded = true; });
        }

        await UniTask.WaitUntil(() => panelLoaded);
        // Reset so the same flag can mark the second phase.
        panelLoaded = false;

        // Opens the preloaded panels. For a saved player, the main panel's callback also runs the
        // daily sign check. HandleDailySignDone starts true when no sign panel is shown; otherwise
        // the wait below holds until it is set true elsewhere. Only then are unhandled behaviours
        // checked.
        if (Dashboard.PlayerID != 0)
        {
            App.Make<AudioManager>().PlayBGMusic(true);
            UI.Open<TopInfoPanel>(OpenMode.Cover, null,
                panel =>
                {
                    UI.Open<MainCanvasPanel>(OpenMode.Cover, null, async p =>
                    {
                        panelLoaded = true;
                        bool isShow = await App.Make<DailySignCenter>().CheckShowSign();
                        SecondLife.CatlibBridge.Main.HandleDailySignDone = !isShow;

                        if (isShow)
                        {
                            //显示每日签到面板
                            UI.Open<SignPanel>(OpenMode.Cover, null, null);
                        }

                        await UniTask.WaitUntil(() => SecondLife.CatlibBridge.Main.HandleDailySignDone);
                        await App.Make<SecondLife.CatlibBridge.Main>().CheckUnHandledBehavior(true);
                    });
                });
        }
        else
        {
            // With no saved player, the new-life panel starts a life as soon as it opens.
            UI.Open<NewLifePanel>(OpenMode.Cover, null,
                (p =>
                {
                    p.StartNewLife();
                    panelLoaded = true;
                }));
        }

        // Three gates must all hold: the panels are open, the progress animation has ended and
        // anti-addiction allows entry. If entry is never allowed, the overlay stays up.
        await UniTask.WaitUntil(() => (panelLoaded && AnimEnded && PlayerCanEnterGame));
        Debug.Log("开始动画隐藏rule界面");
        // The prefab handle is released only with the instance, which still uses the loaded
        // asset's textures and materials until then.
        progress.DOFillAmount(0, 1f).OnComplete((() => { GameObject.Destroy(rule); Addressables.Release(ruleAsset); }));
        // The cloud effect hides at once while the background fill runs for one second.
        CloudBeat_FX.SetActive(false);
    }

    /// <summary>
    /// Returns a random origin for the given fill method as an int. Horizontal, Vertical, Radial90
    /// and Radial180 each draw from their matching origin enum, and a method not in the switch gets
    /// 0.
    /// </summary>
    public int GetRandomFillOrigin(Image.FillMethod fillMethod)
    {
        var random = new Random((int)DateTime.Now.Ticks);
        switch (fillMethod)
        {
            case Image.FillMethod.Horizontal:
                var values = Enum.GetValues(typeof(Image.OriginHorizontal));
                return (int)values.GetValue(random.Next(values.Length));
            case Image.FillMethod.Vertical:
                var values2 = Enum.GetValues(typeof(Image.OriginVertical));
                return (int)values2.GetValue(random.Next(values2.Length));
            case Image.FillMethod.Radial90:
                var values3 = Enum.GetValues(typeof(Image.Origin90));
                return (int)values3.GetValue(random.Next(values3.Length));
            case Image.FillMethod.Radial180:
                var values4 = Enum.GetValues(typeof(Image.Origin180));
                return (int)values4.GetValue(random.Next(values4.Length));
            case Image.FillMethod.Radial360:
                var values5 = Enum.GetValues(typeof(Image.Origin180));
                return (int)values5.GetValue(random.Next(values5.Length));

            default:
                return 0;
        }
    }

    /// <summary>
    /// The margin is the gap between the full resolution height and the safe area height. When
    /// there is no gap, 720x1520 and 1080x2280 screens get 100 instead, and any other size keeps 0.
    /// LoadRule then starts without being awaited.
    /// </summary>
    public override void Launcher()
    {
        base.Launcher();
        var height = Screen.currentResolution.height - Screen.safeArea.height;
        if (Mathf.Abs(height) < float.Epsilon)
        {
            if (Screen.width == 720 && Screen.height == 1520)
            {
                height = 100;
            }
            else if (Screen.width == 1080 && Screen.height == 2280)
            {
                height = 100;
            }
        }
        // The computed height goes in as the first margin argument; the others stay 0.
        UI.SetRectMargin(height, 0, 0, 0);

        LoadRule();
    }

    /// <summary>
    /// Shows a notice on the overlay's anti-addiction panel with the input panel hidden. Listeners
    /// are cleared first, so repeated notices leave only the latest callback on the confirm button.
    /// </summary>
    private void ShowAntiInfo(string title, string content, UnityEngine.Events.UnityAction cb)
    {
        AntiPanel.gameObject.SetActive(true);
        AntiPanel.transform.Find("Title").GetComponent<TextMeshProUGUI>().text = title;
        AntiPanel.transform.Find("Content").gameObject.SetActive(true);
        AntiPanel.transform.Find("Content").GetComponent<TextMeshProUGUI>().text = content;
        AntiPanel.transform.Find("InputPanel").gameObject.SetActive(false);
        var graph = AntiPanel.transform.Find("Confirm").GetComponent<Button>();
        graph.onClick.RemoveAllListeners();
        graph.onClick.AddListener(cb);
    }

    /// <summary>
    /// Starts the anti-addiction check for this user and resets PlayerCanEnterGame. The result
    /// arrives through the Init callback and decides whether LoadRule may finish.
    /// </summary>
    private void TapTapAnit()
    {
        // 设置一个唯一ID以界定用户。如果游戏有自己的账号体系，也可以从游戏中获取用户ID。
        // 由于匿名用户无法获得实名认证信息，因此 userid 不可为空。
        string userID = ServerHelper.UserID;
        // When no user ID is available, an ID is built from the clock ticks and saved to
        // PlayerPrefs under "useID".
        if (string.IsNullOrEmpty(userID))
        {
            userID = DateTime.Now.Ticks.ToString();
            PlayerPrefs.SetString("useID", userID);
        }

        PlayerCanEnterGame = false;
        string ClientID = "YOUR_TAPTAP_CLIENT_ID"; // SDK接入id
        bool IsAdult = true; // 是否成年
        bool HasProtocol = true;
        AntiAddictionUIKit.Init(ClientID, IsAdult, HasProtocol, false, (antiAddictionCallbackData) =>
        {
            int code = antiAddictionCallbackData.code;
            Debug.Log($"Taptap AntiAddictionUIKit code{code}");

            var antiAddictionCallbackExtras = antiAddictionCallbackData.extras;
            if (antiAddictionCallbackExtras != null)
                Debug.Log(
                    $"{antiAddictionCallbackExtras.description} {antiAddictionCallbackExtras.title} {antiAddictionCallbackExtras.userType} {antiAddictionCallbackExtras.strict_type} {antiAddictionCallbackExtras.limit_tip_type}");

            // Codes 500 and 1095 let the player in, and 1095 also schedules ExitAfterTime. Codes
            // 1030 and 9002 show a notice whose confirm button quits the app. Any other code
            // leaves PlayerCanEnterGame false, so the overlay stays up.
            switch (code)
            {
                case 500:
                    AntiAddictionUIKit.EnterGame();
                    PlayerCanEnterGame = true;
                    break;

                case 1095:
                    {
                        AntiAddictionUIKit.EnterGame();
                        PlayerCanEnterGame = true;
                        ExitAfterTime();
                        break;
                    }
                case 1030:
                    {
                        string content = "你当前为<color=#FF8156>未成年账号</color>，已被纳入防沉迷系统。根据国家相关规定，网络游戏仅可在周五、周六、周日和法定节假日每日20时至21时向未成年人提供60分钟网络游戏服务。当前时间段<color=#FF8156>无法游玩</color>，请合理安排时间。";
                        // This notice takes its title from the callback extras, while the 9002
                        // notice uses a fixed title.
                        ShowAntiInfo(antiAddictionCallbackExtras.title, content, Application.Quit);
                    }
                    break;

                case 9002:
                    ShowAntiInfo("通知", "应国家新闻出版署《关于进一步严格管理 切实防止未成年人沉迷网络游戏的通知》，未成年人用户仅可在周五、周六、周日和法定节假日每日20时至21时进行游戏。\n您尚未实名认证，请认证后进行游戏。感谢您的支持。", Application.Quit);
                    break;
                default:
                    break;
            }
        }, (exception) => { Debug.LogError("exception" + exception); });
        // 便携启动防沉迷 用户唯一ID
        AntiAddictionUIKit.Startup(false, userID);
    }

    /// <summary>
    /// Waits until the top of the next hour, then shows an emergency notice whose only option
    /// quits. At minute 15 the delay is 45 minutes; at minute 0 it is a full 60.
    /// </summary>
    private async void ExitAfterTime()
    {
        DateTime nowTime = DateTime.Now;
        await UniTask.Delay(TimeSpan.FromMinutes(60 - nowTime.Minute));
        string content = "你当前为<color=#FF8156>未成年账号</color>，已被纳入防沉迷系统。根据国家相关规定，网络游戏仅可在周五、周六、周日和法定节假日每日20时至21时向未成年人提供60分钟网络游戏服务。当前时间段<color=#FF8156>无法游玩</color>，请合理安排时间。";
        DialogFactory.Dialog()
            .SetTitle("通知")
            .AddText(content)
            .AddOption(Constant.LocStr.IKnow, Application.Quit)
            .Show(EnumDialogPriorityType.Emergency);

    }

    /// <summary>
    /// Each frame, marks the dialog panel as in the main panel only when exactly two forms are open
    /// and one is MainCanvasPanel, as with the top info and main panel pair opened together above.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (UI.GetOpeningFormCount() == 2 && UI.Has<MainCanvasPanel>())
        {
            DialogEventPanel.IsInMainPanel = true;
        }
        else
        {
            DialogEventPanel.IsInMainPanel = false;
        }
    }
}
