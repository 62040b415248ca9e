/*
 * Runs the main life screen: it places and animates the player's 3D model, keeps the scrolling
 * history list in step with new records, animates the attribute bars, and turns game events into
 * dialogs, exams and panel switches. OnInit registers the handlers, reuses or creates the shared
 * 3D background, builds the model, then queues a bar animation from 0 for six attributes.
 * Attribute changes arrive as deltas through AddPropertyEvent and only animate while the form is
 * open; a non-null Cancellation marks an owed animation, which OnReopen replays. Several handlers
 * hide the model before opening another panel, and OnOpen shows it again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using HotFixUIForm.MainCanvasPanelNS;
using SecondLife;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
using SecondLife.Exam;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifePet;
using SecondLife.Game.LifeSick;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.Systems;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using static SecondLife.Data.LifePlayer;
using static SecondLife.Helper.TransitonHelper;
using static Wingjoy.Framework.Runtime.CoreMain;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace HotFixUIForm
{
  /// <summary>
  /// UI form for the main life screen. The framework drives it through InstallField, OnInit,
  /// OnOpen, OnReopen, OnClose and OnDispose, and the Gen Field region forwards the same lifecycle
  /// to the button group.
  /// </summary>
  public class MainCanvasPanel : UIFormBase
  {
    /// <summary>
    /// Loaded in InitMainModel and left null for a dead player. MoodEmotionHandle tolerates that
    /// because MainModel is also null then, so it returns early.
    /// </summary>
    private ModelEmotionDatabase modelEmotionDatabase;
    /// <summary>
    /// The player's UI model, created by InitMainModel. It stays null for a dead player, so
    /// ShowMainModel and MoodEmotionHandle check it for null.
    /// </summary>
    public ModelData MainModel;
    private Sequence modelFaceShapeSeq;
    /// <summary>
    /// These are static, so the placement computed in InitMainModel is shared by every instance.
    /// ResetMainModelTransform reuses it after the model has been reparented elsewhere.
    /// </summary>
    private static Vector3 ModelWorldPosition;
    private static Vector3 ModelLocalScale;
    private static Vector3 ModelLocalRotation;
    /// <summary>
    /// The shared background canvas taken from the mono bridge; OnInit looks for the
    /// BackGroundWith3D child under it.
    /// </summary>
    private Transform canvas_BackGroundCanvas;
    private SpriteAtlas activityAtlas;
    /// <summary>
    /// Checked and advanced by HandleEventYearLogicEnd: a value of 1 enables the next-year button
    /// and becomes 2, and any other value becomes 3.
    /// </summary>
    public int YearEndState;
    private bool hadAutoShowSign;
    private Color32 skinNormal = new Color32(byte.MaxValue, 69, 129, byte.MaxValue);
    private Color32 skinCoffee = new Color32(239, 209, 188, byte.MaxValue);
    private Color32 SkinBrownRed = new Color32(222, 158, 116, byte.MaxValue);
    private Color32 skinBlack = new Color32(128, 96, 76, byte.MaxValue);
    private Color32 skinBeanRed = new Color32(byte.MaxValue, 186, 160, byte.MaxValue);
    /// <summary>
    /// Starts true, so the first OnOpen with at least one record scrolls to the newest entry;
    /// OnOpen clears it after that scroll.
    /// </summary>
    public bool NeedRefreshHistory = true;

    [SerializeField]
    private MainButtonsUIGroup m_MainButtonsUIGroup;
    [SerializeField]
    private LoopVerticalScrollRect m_HistoryRecordLoopVerticalScrollRect;
    [SerializeField]
    private GridLayoutGroup m_PropertyGridLayoutGroup;
    [SerializeField]
    private Transform m_MainModelTransform;

    /// <summary>
    /// Per-attribute animation state. PreValue and AfterValue are on a 0 to 100 scale and are used
    /// directly as fill amounts. Cancellation is non-null while an animation is pending or running:
    /// AddPropertyEvent creates it, and SetPropertyUIAnimation clears it when done.
    /// </summary>
    private class PropertyUIEvent
    {
      public int PreValue;
      public int AfterValue;
      public CancellationTokenSource Cancellation;
      /// <summary>
      /// Shown only for attributes whose maximum is not 100, sized to mark that cap on the bar.
      /// </summary>
      public Image MaxLimitImg;
      public Image ValueImg;
      /// <summary>
      /// Increase and decrease overlays in the Progress child; which one is shown depends on the
      /// direction of the change.
      /// </summary>
      public Image IncreaseImg;
      public Image DecreaseImg;
      public Transform UpArrow;
      public Transform DownArrow;
      /// <summary>
      /// Shown when AfterValue is below 25.
      /// </summary>
      public Transform LowWarn;
      public TextMeshProUGUI ValueText;
    }

    /// <summary>
    /// Hooks this form into the mono bridge so that new history records reach GenerateOneRecord,
    /// then loads all records. The delegate is assigned rather than added, so only this form
    /// receives the callback.
    /// </summary>
    private void InitHistoryRecord()
    {
      CustomHelper.MonoBridge.GenerateOneRecordCallBack = null;
      CustomHelper.MonoBridge.GenerateOneRecordCallBack = new Action<string, EnumDecsribeStyle>(this.GenerateOneRecord);
      this.GenerateAllRecords(-1);
    }

    /// <summary>
    /// Rebuilds the history list. The current life fills HistorysInfo for the given age, passing
    /// the default -1 through unchanged; the scroll rect then gets its count, and cells are
    /// refilled only when there is something to show.
    /// </summary>
    private void GenerateAllRecords(int age = -1)
    {
      Life.CurrentLife.InitAllHistoryMsgInfo(age);
      m_HistoryRecordLoopVerticalScrollRect.totalCount = Life.CurrentLife.HistorysInfo.Count;
      if (Life.CurrentLife.HistorysInfo.Count > 0)
        m_HistoryRecordLoopVerticalScrollRect.RefillCells();
      // Assigned, not added, so calling this again (as HandleDebug does) still leaves a single
      // end-drag handler.
      m_HistoryRecordLoopVerticalScrollRect.EndDrag = new Action(this.HistoryScrollValueChanged);
    }

    /// <summary>
    /// After each drag ends, every cell currently under the content gets its sticker shaken.
    /// </summary>
    private void HistoryScrollValueChanged()
    {
      foreach (var child in m_HistoryRecordLoopVerticalScrollRect.content.GetChildren())
        child.GetComponent<LoopScrollHistoryIndex>().ShakeSticker();
    }

    /// <summary>
    /// Called through the mono bridge for each new record, and the str and style arguments are not
    /// read. The count always grows so the list stays in step with the data. The scroll to the last
    /// cell, index totalCount - 1, happens only while the form is open; otherwise the scroll is
    /// left to OnOpen, which does it only while NeedRefreshHistory is set.
    /// </summary>
    public void GenerateOneRecord(string str, EnumDecsribeStyle style)
    {
      this.m_HistoryRecordLoopVerticalScrollRect.totalCount += 1;
      if (this.HandleUIForm.Status != UIFromStatus.Open)
        return;
      this.m_HistoryRecordLoopVerticalScrollRect.SrollToCell(this.m_HistoryRecordLoopVerticalScrollRect.totalCount - 1, 1000f);
    }

    /// <summary>
    /// Puts the model back under the panel's model root after another panel has borrowed it,
    /// restoring the static scale, rotation and world position captured by InitMainModel. The
    /// position is passed as empty to SetModelTrans and set afterwards on Root in world space.
    /// </summary>
    private void ResetMainModelTransform(bool show = true)
    {
      this.MainModel.SetParent(this.m_MainModelTransform);
      this.ShowMainModel(show);
      this.MainModel.SetModelTrans(new Vector3?(), new Vector3?(ModelLocalScale), new Vector3?(ModelLocalRotation));
      this.MainModel.Root.position = ModelWorldPosition;
    }

    /// <summary>
    /// Builds the UI model for the player and works out where it stands. Unity returns world
    /// corners as bottom-left, top-left, top-right, bottom-right, so corners 1 and 2 average to the
    /// top-centre of the parent rect. Life stage One uses the rect centre, lowered by 0.25 times
    /// the model's world y scale. Other stages drop from the top-centre by a per-gender, per-stage
    /// factor i times that scale. In both cases x gains 0.1 and z gains 10.
    /// </summary>
    private async UniTask InitMainModel()
    {
      // A dead player gets no model, and MainModel and modelEmotionDatabase keep their previous
      // values.
      if (LifePlayer.SelfPlayer.IsDead)
        return;
      ModelData componentRole;
      Vector3[] fourCornersArray;
      this.modelEmotionDatabase = DatabaseSet.GetDatabase<ModelEmotionDatabase>();
      this.MainModel = componentRole = await ModelFactory.GetUIModel(LifePlayer.SelfPlayer, m_MainModelTransform);
      fourCornersArray = new Vector3[4];
      ((RectTransform) this.m_MainModelTransform.parent).GetWorldCorners(fourCornersArray);
      MainCanvasPanel.ModelWorldPosition = (fourCornersArray[1] + fourCornersArray[2]) / 2f;
      Debug.Log((object) ("Top point:" + MainCanvasPanel.ModelWorldPosition));
      // The default drop factor of 2 covers every stage not listed below, such as male stage
      // Three. For example, a male at stage Four with lossyScale.y of 1 ends at top-centre minus
      // (-0.1, 1.95, -10): 1.95 units lower, 0.1 to the right and 10 higher in z.
      float i = 2f;
      if (this.MainModel.LifeStage == EnumLifeStage.One)
      {
        MainCanvasPanel.ModelWorldPosition = (fourCornersArray[1] + fourCornersArray[2] + fourCornersArray[3] + fourCornersArray[0]) / 4f - new Vector3(-0.1f, 0.25f * this.MainModel.Root.lossyScale.y, -10f);
      }
      else
      {
        if (this.MainModel.Gender == EnumGender.Male)
        {
          if (this.MainModel.LifeStage == EnumLifeStage.Two)
            i = 1.4f;
          else if (this.MainModel.LifeStage == EnumLifeStage.Four)
            i = 1.95f;
          else if (this.MainModel.LifeStage == EnumLifeStage.Five)
            i = 1.85f;
        }
        else if (this.MainModel.LifeStage == EnumLifeStage.Two)
          i = 1.3f;
        else if (this.MainModel.LifeStage == EnumLifeStage.Four)
          i = 1.9f;
        else if (this.MainModel.LifeStage == EnumLifeStage.Five)
          i = 1.8f;
        else if (this.MainModel.LifeStage == EnumLifeStage.Three)
          i = 1.75f;
        MainCanvasPanel.ModelWorldPosition -= new Vector3(-0.1f, i * this.MainModel.Root.lossyScale.y, -10f);
      }
      // Captured after placement so ResetMainModelTransform can restore the same rotation, scale
      // and position later. LocalPosition keeps the matching local offset under
      // m_MainModelTransform.
      MainCanvasPanel.ModelLocalRotation = this.MainModel.Root.localEulerAngles;
      MainCanvasPanel.ModelLocalScale = this.MainModel.Root.localScale;
      this.MainModel.Root.position = MainCanvasPanel.ModelWorldPosition;
      this.MainModel.LocalPosition = this.MainModel.Root.localPosition;
    }

    /// <summary>
    /// Only mood changes drive the model's emotion; other attributes pass through untouched. The
    /// argument order swaps here, because MoodEmotionHandle takes the new value first.
    /// </summary>
    private void EmotionHandler(EnumPropertyUI enumPropertyUI, int pre, int now)
    {
      switch (enumPropertyUI)
      {
        case EnumPropertyUI.Mood:
          this.MoodEmotionHandle(now, pre);
          break;
      }
    }

    /// <summary>
    /// Maps the new mood to a band and the direction of change to a transition. The bands are 0-10
    /// VerySad, 11-24 Sad, 25-39 Blue, 40-60 Idle, 61-75 Cheerful and 76-89 VeryHappy; 90 and
    /// above, and any negative value, fall to BubbleOverflow. The transition depends on whether the
    /// old value was at most 50 and whether the mood rose, and an unchanged value counts as not
    /// rising. For example, pre 60 and now 30 gives Blue with NoGoodFromUP.
    /// </summary>
    private void MoodEmotionHandle(int nowValue, int pre)
    {
      if (this.MainModel == null)
        return;
      EnumModelEmotionType enumModelEmotionType;
      if (nowValue >= 0 && nowValue <= 10)
        enumModelEmotionType = EnumModelEmotionType.VerySad;
      else if (nowValue > 10 && nowValue < 25)
        enumModelEmotionType = EnumModelEmotionType.Sad;
      else if (nowValue >= 25 && nowValue < 40)
        enumModelEmotionType = EnumModelEmotionType.Blue;
      else if (nowValue >= 40 && nowValue <= 60)
        enumModelEmotionType = EnumModelEmotionType.Idle;
      else if (nowValue > 60 && nowValue <= 75)
        enumModelEmotionType = EnumModelEmotionType.Cheerful;
      else if (nowValue > 75 && nowValue < 90)
        enumModelEmotionType = EnumModelEmotionType.VeryHappy;
      else
        enumModelEmotionType = EnumModelEmotionType.BubbleOverflow;
      var emotionConfig = this.modelEmotionDatabase.GetEmotionConfig(LifePlayer.SelfPlayer, enumModelEmotionType);
      EnumModelEmotionType enumModelEmotionType1;
      if (pre <= 50)
      {
        if (nowValue > pre)
          enumModelEmotionType1 = EnumModelEmotionType.GoodFromDown;
        else
          enumModelEmotionType1 = EnumModelEmotionType.NoGoodFromLow;
      }
      else if (nowValue > pre)
        enumModelEmotionType1 = EnumModelEmotionType.GoodFromUP;
      else
        enumModelEmotionType1 = EnumModelEmotionType.NoGoodFromUP;
      // Emotions whose config use is Idle replace the looping idle emotion; every other use goes
      // through PlayModelEmotion.
      if (this.modelEmotionDatabase.GetUse(emotionConfig.GUID) == EnumModelEmotionUse.Idle)
        this.MainModel.SwitchIdleEmotion(enumModelEmotionType1, enumModelEmotionType);
      else
        this.MainModel.PlayModelEmotion(enumModelEmotionType1, enumModelEmotionType);
    }

    /// <summary>
    /// Sets the model's emotion from the current mood, using the same bands as MoodEmotionHandle
    /// but with no transition. Idle-use configs start a looping emotion without waiting for it, and
    /// the others go through DoEmotion. It reads MainModel and modelEmotionDatabase without null
    /// checks, so the model must already exist.
    /// </summary>
    private void DoEmotionByMood()
    {
      var mood = LifePlayer.SelfPlayer.Mood.Value;
      EnumModelEmotionType type;
      if (mood >= 0 && mood <= 10)
        type = EnumModelEmotionType.VerySad;
      else if (mood > 10 && mood < 25)
        type = EnumModelEmotionType.Sad;
      else if (mood >= 25 && mood < 40)
        type = EnumModelEmotionType.Blue;
      else if (mood >= 40 && mood <= 60)
        type = EnumModelEmotionType.Idle;
      else if (mood > 60 && mood <= 75)
        type = EnumModelEmotionType.Cheerful;
      else if (mood > 75 && mood < 90)
        type = EnumModelEmotionType.VeryHappy;
      else
        type = EnumModelEmotionType.BubbleOverflow;

      var modelEmotionConfig = modelEmotionDatabase.GetEmotionConfig(LifePlayer.SelfPlayer, type);
      if (modelEmotionDatabase.GetUse(modelEmotionConfig.GUID) == EnumModelEmotionUse.Idle)
        MainModel.LoopEmotion(modelEmotionConfig).Forget();
      else
        MainModel.DoEmotion(type);
    }

    /// <summary>
    /// Handler for the ChangeModelFat UI message; it writes the same _ChangeWeight value to every
    /// material of TouSkinnedMeshRenderer.
    /// </summary>
    private void ChangeModelFat(float value)
    {
      for (int index = 0; index < this.MainModel.TouSkinnedMeshRenderer.materials.Length; ++index)
        this.MainModel.TouSkinnedMeshRenderer.materials[index].SetFloat("_ChangeWeight", value);
    }

    /// <summary>
    /// Handler for ChangeModelCloth. Material slots 3 and 4 get shoe and dress textures whose names
    /// end in the enum's integer value plus one, so a clothType of value 0 loads Girl2_Shoes_1 and
    /// Girl2_Dress_1. The renderer needs at least five materials.
    /// </summary>
    private void ChangeModelCloth(EnumModelClothType clothType)
    {
      this.MainModel.TouSkinnedMeshRenderer.materials[3].SetTexture("_MainTex", (Texture) DatabaseSet.GetAsset<Texture2D>(string.Format("Girl2_Shoes_{0}", (object) ((int) (clothType + 1)))));
      this.MainModel.TouSkinnedMeshRenderer.materials[4].SetTexture("_MainTex", (Texture) DatabaseSet.GetAsset<Texture2D>(string.Format("Girl2_Dress_{0}", (object) ((int) (clothType + 1)))));
    }

    /// <summary>
    /// These service accessors resolve from the container on every read rather than caching an
    /// instance.
    /// </summary>
    private WingjoyEventSource.Runtime.API.IRepository Repository
    {
      get
      {
        return App.Make<WingjoyEventSource.Runtime.API.IRepository>();
      }
    }

    private ILifeDashboard Dashboard
    {
      get
      {
        return App.Make<ILifeDashboard>();
      }
    }

    private IFixedRandom FixedRandom
    {
      get
      {
        return App.Make<IFixedRandom>();
      }
    }

    private IMessageBus MessageBus
    {
      get
      {
        return App.Make<IMessageBus>();
      }
    }

    /// <summary>
    /// One entry per attribute from Mood through Virtue, filled by InitPropertyUIs.
    /// AddPropertyEvent ignores any attribute missing here.
    /// </summary>
    private Dictionary<EnumPropertyUI, PropertyUIEvent> PropertyUIEvents = new Dictionary<EnumPropertyUI, PropertyUIEvent>();

    /// <summary>
    /// Walks the enum from Mood to Virtue inclusive by incrementing, so every value in between is
    /// expected to be a named member. Each bar's parts are found under a child of the Property grid
    /// named after that member. Dictionary.Add throws on a duplicate key, so this must run only
    /// once per form.
    /// </summary>
    private void InitPropertyUIs()
    {
      for (var i = EnumPropertyUI.Mood; i <= EnumPropertyUI.Virtue; i++)
      {
        PropertyUIEvents.Add(i, new PropertyUIEvent
        {
          ValueImg = m_PropertyGridLayoutGroup.transform.Find($"{i}/Progress/Value").GetComponent<Image>(),
          IncreaseImg = m_PropertyGridLayoutGroup.transform.Find($"{i}/Progress/MidAnim_Increase").GetComponent<Image>(),
          DecreaseImg = m_PropertyGridLayoutGroup.transform.Find($"{i}/Progress/MidAnim_Decease").GetComponent<Image>(),
          MaxLimitImg = m_PropertyGridLayoutGroup.transform.Find($"{i}/Progress/Limit").GetComponent<Image>(),
          UpArrow = m_PropertyGridLayoutGroup.transform.Find($"{i}/UpArrow"),
          DownArrow = m_PropertyGridLayoutGroup.transform.Find($"{i}/DownArrow"),
          LowWarn = m_PropertyGridLayoutGroup.transform.Find($"{i}/LowWarn"),
          ValueText = m_PropertyGridLayoutGroup.transform.Find($"{i}/Progress/PercentText").GetComponent<TextMeshProUGUI>()
        });
      }
    }

    /// <summary>
    /// Upper limit of each attribute, read from the player. Unlisted attributes count as 100, which
    /// SetPropertyUIAnimation treats as having no cap.
    /// </summary>
    private int GetPropertyMaxValue(EnumPropertyUI propertyUI)
    {
      switch (propertyUI)
      {
        case EnumPropertyUI.EQ: return LifePlayer.SelfPlayer.EQ.Max;
        case EnumPropertyUI.IQ: return LifePlayer.SelfPlayer.IQ.Max;
        case EnumPropertyUI.Mood: return LifePlayer.SelfPlayer.Mood.Max;
        case EnumPropertyUI.Health: return LifePlayer.SelfPlayer.Health.Max;
        case EnumPropertyUI.Looks: return LifePlayer.SelfPlayer.Looks.Max;
        case EnumPropertyUI.Virtue: return LifePlayer.SelfPlayer.Virtue.Max;
        default: return 100;
      }
    }

    /// <summary>
    /// Plays one bar animation. The cap marker is hidden when the maximum is 100; otherwise it is
    /// widened to maxValue/100 of the 436-unit bar, so a maximum of 80 gives 348.8 by 29.4. On a
    /// rise, the increase overlay jumps to the new fill and ValueImg tweens up from the old one. On
    /// a fall or no change, ValueImg jumps to the new fill and the decrease overlay shrinks from
    /// the old one. For example, 40 to 70 sets IncreaseImg to 0.7 and tweens ValueImg from 0.4 to
    /// 0.7 over 2.5 seconds.
    /// </summary>
    private async void SetPropertyUIAnimation(EnumPropertyUI propertyUI, PropertyUIEvent propertyUIEvent)
    {
      var addBar = propertyUIEvent.AfterValue > propertyUIEvent.PreValue;
      Image from;
      Image to;
      Transform arrow;
      var maxValue = GetPropertyMaxValue(propertyUI);
      if (maxValue == 100)
      {
        propertyUIEvent.MaxLimitImg.gameObject.SetActive(false);
      }
      else
      {
        propertyUIEvent.MaxLimitImg.rectTransform.sizeDelta = new Vector2(maxValue / 100f * 436f, 29.4f);
        propertyUIEvent.MaxLimitImg.gameObject.SetActive(true);
      }

      if (addBar)
      {
        propertyUIEvent.DecreaseImg.gameObject.SetActive(false);
        propertyUIEvent.DownArrow.gameObject.SetActive(false);
        propertyUIEvent.IncreaseImg.gameObject.SetActive(true);
        from = propertyUIEvent.IncreaseImg;
        to = propertyUIEvent.ValueImg;
        arrow = propertyUIEvent.UpArrow;
      }
      else
      {
        propertyUIEvent.IncreaseImg.gameObject.SetActive(false);
        propertyUIEvent.UpArrow.gameObject.SetActive(false);
        propertyUIEvent.DecreaseImg.gameObject.SetActive(true);
        from = propertyUIEvent.ValueImg;
        to = propertyUIEvent.DecreaseImg;
        arrow = propertyUIEvent.DownArrow;
      }
      // The model's emotion reacts at the start of the animation, including when this is a replay
      // from RefreshPropertyUI.
      EmotionHandler(propertyUI, propertyUIEvent.PreValue, propertyUIEvent.AfterValue);

      // Values are read on a 0 to 100 scale whatever the attribute's maximum is, so a value of 100
      // always fills the bar.
      from.fillAmount = propertyUIEvent.AfterValue / 100f;
      to.fillAmount = propertyUIEvent.PreValue / 100f;
      propertyUIEvent.LowWarn.gameObject.SetActive(propertyUIEvent.AfterValue < 25);

      // Cancellation must be non-null on entry, which AddPropertyEvent and RefreshPropertyUI
      // guarantee. The arrow, fill and number tweens all share its token.
      var cancellation = propertyUIEvent.Cancellation;
      var taskUpArrow = UIAnim.UpAndDown(arrow).ToUniTask(cancellationToken: propertyUIEvent.Cancellation.Token);
      var taskBar = to.DOFillAmount(propertyUIEvent.AfterValue / 100f, 2.5f).ToUniTask(cancellationToken: propertyUIEvent.Cancellation.Token);
      var taskNumberAnim = DOTween.To(v =>
      {
        propertyUIEvent.ValueText.text = ((int)v).ToString();
      }, propertyUIEvent.PreValue, propertyUIEvent.AfterValue, 2.5f).ToUniTask(cancellationToken: propertyUIEvent.Cancellation.Token);

      // When the token is cancelled, the wait ends quietly instead of throwing, so a superseded
      // animation still reaches the cleanup below.
      await UniTask.WhenAll(taskUpArrow, taskBar, taskNumberAnim).SuppressCancellationThrow();
      // Only the token source this animation started with is cleared; a newer one stays pending.
      if (propertyUIEvent.Cancellation == cancellation)
        propertyUIEvent.Cancellation = null;
    }

    /// <summary>
    /// Entry point for every attribute change. An animation that is still owed is finished first:
    /// DOKill(true) completes its tweens at their end values, and the old token is cancelled. The
    /// new pre and after values are then stored with a fresh token. While the form is not open
    /// nothing plays, and the non-null token marks the change as owed until RefreshPropertyUI
    /// replays it. Repeated changes while closed keep only the latest pair.
    /// </summary>
    private void AddPropertyEvent(EnumPropertyUI propertyUI, int preValue, int nowValue)
    {
      if (PropertyUIEvents.TryGetValue(propertyUI, out var propertyUIEvent))
      {
        if (propertyUIEvent.Cancellation != null)
        {
          propertyUIEvent.ValueImg.DOKill(true);
          propertyUIEvent.IncreaseImg.DOKill(true);
          propertyUIEvent.DecreaseImg.DOKill(true);
          propertyUIEvent.DownArrow.DOKill(true);
          propertyUIEvent.UpArrow.DOKill(true);

          propertyUIEvent.Cancellation?.Cancel();
          propertyUIEvent.Cancellation = null;
        }
        propertyUIEvent.PreValue = preValue;
        propertyUIEvent.AfterValue = nowValue;
        propertyUIEvent.Cancellation = new CancellationTokenSource();

        if (HandleUIForm.Status == UIFromStatus.Open)
        {
          SetPropertyUIAnimation(propertyUI, propertyUIEvent);
        }
      }
    }

    /// <summary>
    /// Replays any attribute animations that were queued while the form was not open.
    /// </summary>
    public override void OnReopen(object userData)
    {
      base.OnReopen(userData);
      RefreshPropertyUI();
    }

    /// <summary>
    /// Runs when the form is created. Handlers are registered first, then the shared 3D background
    /// is found or created, and the model is built and awaited. Only after that are the bars set
    /// up, so the first mood animation finds the model. Because the method is async void, the
    /// framework's call returns at the await, and the remaining steps run once the model is ready.
    /// </summary>
    public override async void OnInit(object userData)
    {
      base.OnInit(userData);
      this.MessageBus.RegisterEventHandler<EventDebugStart>(new Action<EventDebugStart>(this.HandleDebug));
      this.MessageBus.RegisterEventHandler<EventUIRefresh>(new Action<EventUIRefresh>(this.HandleUIRefresh));
      this.MessageBus.RegisterEventHandler<UIEventYearLogicEnd>(new Action<UIEventYearLogicEnd>(this.HandleEventYearLogicEnd));
      this.MessageBus.RegisterEventHandler<EventPlayerChangeName>(new Action<EventPlayerChangeName>(HandleNameChange));
      var eventDispatcher = App.Make<IEventDispatcher>();
      eventDispatcher.AddListener(LifeSpecialSystem.ShowMiddleExam, new EventHandler(this.ShowMiddleExam));
      eventDispatcher.AddListener(LifeSpecialSystem.ShowHighExam, new EventHandler(this.ShowHighExam));
      eventDispatcher.AddListener(LifeSpecialSystem.ShowStrangeDream, new EventHandler(this.ShowStrangeDream));
      eventDispatcher.AddListener(LifeSpecialSystem.ShowMarriage, new EventHandler(this.ShowMarriage));
      eventDispatcher.AddListener(LifeSpecialSystem.ShowQingMeiZhuMaTalent, new EventHandler(ShowQingMeiZhuMaTalent));
      eventDispatcher.AddListener(LifeSpecialSystem.AnotherWayBecomeArt, new EventHandler(ShowAnotherWayBecomeArt));
      eventDispatcher.AddListener(LifeSpecialSystem.ShowSingExam, new EventHandler(this.ShowSingExam));
      eventDispatcher.AddListener(LifeSpecialSystem.ShowDanceExam, new EventHandler(this.ShowDanceExam));
      eventDispatcher.AddListener(LifeSpecialSystem.CarRaceRenewalThing, new EventHandler(this.CarRaceRenewalThing));
      eventDispatcher.AddListener(LifeSpecialSystem.OutPrisonReleaseUI, new EventHandler(OutPrisonReleaseUI));

      CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.PetDeadMsg, new EventHandler(this.OnPetDead), true);
      CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.PetAutoHaveBabyMsg, new EventHandler(this.OnPetAutoHaveBaby));

      CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.OpenPanel, new EventHandler(this.OnOpenPanel));

      // Study and profession panels hide the model first, and OnOpen shows it again when this form
      // returns.
      CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.OpenStudyCareerPanel, delegate
      {
        this.HidePlayerModel();
        CoreHotFix.UI.Open<StudyCareerPanel>(OpenMode.TopSwitch, LifePlayer.SelfPlayer);
      });
      CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.OpenProfessionPanel, delegate
      {
        HidePlayerModel();
        // Both military career types get the hidden profession panel instead of the normal one.
        if (SelfPlayer.CareerPathData.CurrentJobData.CareerType == EnumCareerType.Military ||
            SelfPlayer.CareerPathData.CurrentJobData.CareerType == EnumCareerType.MilitaryOccupations)
          CoreHotFix.UI.Open<ProfessionHidenPanel>(OpenMode.TopSwitch);
        else
          CoreHotFix.UI.Open<ProfessionPanel>(OpenMode.TopSwitch);
      });

      this.activityAtlas = DatabaseSet.GetAsset<SpriteAtlas>("ActivityAtlas");
      this.canvas_BackGroundCanvas = CustomHelper.MonoBridge.BackGroundCanvas;
      // The background lives on a canvas outside this form, so it is looked up by name. It is
      // instantiated and renamed only the first time, which lets later OnInit calls reuse it.
      Transform form = this.canvas_BackGroundCanvas.Find("BackGroundWith3D");
      if (form == null)
      {
        form = Object.Instantiate<GameObject>(DatabaseSet.GetAsset<GameObject>("BackGroundWith3D"), this.canvas_BackGroundCanvas).transform;
        form.name = "BackGroundWith3D";
      }
      // ChangeBg on the MainBgs child is published through the mono bridge so other code can
      // switch backgrounds.
      CustomHelper.MonoBridge.ChangeBg = form.Find("MainBgs").GetComponent<ChangeBg>();
      // An existing model is kept rather than rebuilt.
      if (this.MainModel == null)
        await this.InitMainModel();
      this.RefreshInfo();

      InitPropertyUIs();

      // Each bar animates from 0 up to the current value. If the form is not open yet, these
      // animations stay owed until RefreshPropertyUI runs.
      AddPropertyEvent(EnumPropertyUI.Mood, 0, LifePlayer.SelfPlayer.Mood.Value);
      AddPropertyEvent(EnumPropertyUI.Health, 0, LifePlayer.SelfPlayer.Health.Value);
      AddPropertyEvent(EnumPropertyUI.Looks, 0, LifePlayer.SelfPlayer.Looks.Value);
      AddPropertyEvent(EnumPropertyUI.IQ, 0, LifePlayer.SelfPlayer.IQ.Value);
      AddPropertyEvent(EnumPropertyUI.EQ, 0, LifePlayer.SelfPlayer.EQ.Value);
      AddPropertyEvent(EnumPropertyUI.Virtue, 0, LifePlayer.SelfPlayer.Virtue.Value);

      CustomHelper.MonoBridge.DialogEventPanel.InitUI();
      InitHistoryRecord();
      RegisterUIMessage();
      // A dead player goes straight to the tombstone screen chosen by TombstonePanelIdx.
      if (LifePlayer.SelfPlayer.IsDead)
      {
        HidePlayerModel();
        OpenTombstoneByIdx();
      }
    }

    /// <summary>
    /// Shows the screen: it refreshes the buttons, re-enables the history list hidden by OnClose,
    /// scrolls once to the newest record, shows the model and fades in. A transition effect passed
    /// as user data is consumed by clearing UserData, so a later open does not replay it. After the
    /// fade, the entry task is checked and any pending reward is collected.
    /// </summary>
    public override async void OnOpen(object userData)
    {
      base.OnOpen(userData);
      RefreshInfo();
      m_HistoryRecordLoopVerticalScrollRect.gameObject.SetActive(true);
      // The count check keeps the target index, totalCount - 1, non-negative.
      if (NeedRefreshHistory && m_HistoryRecordLoopVerticalScrollRect.totalCount > 0)
      {
        NeedRefreshHistory = false;
        m_HistoryRecordLoopVerticalScrollRect.SrollToCell(m_HistoryRecordLoopVerticalScrollRect.totalCount - 1, 5000f);
      }

      if (userData is EnumTransitonEffect)
      {
        var enumTransitonEffect = (EnumTransitonEffect)userData;
        HandleUIForm.UserData = null;
        ShowMainModel(true);
        // Toast3 plays a sound and writes the player's university name into the effect while it
        // loops. On exit it raises HideHighExam and resumes the background music. The transition
        // is not awaited, so the fade runs alongside it.
        if (enumTransitonEffect == EnumTransitonEffect.Toast3)
        {
          App.Make<AudioManager>().Play(EnumTrafficAudio.chuxian);
          TransitonHelper
            .PlayTransition(EnumTransitonEffect.Toast3,
              onAnimationLoop: delegate(GameObject effect)
              {
                effect.transform.Find("Image/School_N/UniversityName")
                    .GetComponent<TextMeshProUGUI>().text =
                  SelfPlayer.UniversityName;
              },
              onAnimationExit: delegate(GameObject effect)
              {
                App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.HideHighExam);
                App.Make<AudioManager>().PlayBGMusic();
              })
            .Forget();
        }
        await UIAnim.ShowFade(this.GameObject);
      }
      else
      {
        ShowMainModel(true);
        await UIAnim.ShowFade(this.GameObject);
      }

      App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.EnterMainGameMenu);
      // CheckReward listens only around CheckRegret, so it reacts just to reward events raised
      // during that call.
      var dispatcher = App.Make<IEventDispatcher>();
      dispatcher.AddListener(AlgorithmHelper.RewardStr, CheckReward);
      AlgorithmHelper.CheckRegret();
      dispatcher.RemoveListener(AlgorithmHelper.RewardStr, CheckReward);
    }

    /// <summary>
    /// sender must be a boxed int. A positive amount shows a dialog, and the diamonds are added
    /// only when the player picks its option. Zero, negative and non-int senders are ignored.
    /// </summary>
    private void CheckReward(object sender, EventArgs args)
    {
      if (sender is int reward)
      {
        if (reward > 0)
        {
          DialogFactory.Dialog(EnumDialogType.DefaultAnim, EnumDialogStyle.SystemNormal)
            .SetTitle("感谢")
            .AddText("获得200钻石，抽取更多天赋吧")
            .AddOption(Constant.LocStr.ISee, () =>
            {
              App.Make<AchivementTaskCenter>().ChangeDiamondNum(reward);
            })
            .Show(EnumDialogPriorityType.High, sfxAudio: EnumSfxAudio.shuchuyinxiao);
        }
      }
    }

    /// <summary>
    /// Hides the model and the history list, then completes the close at once with no fade.
    /// </summary>
    public override void OnClose(object userData, Action closeComplete)
    {
      HidePlayerModel();
      m_HistoryRecordLoopVerticalScrollRect.gameObject.SetActive(false);
      closeComplete?.Invoke();
    }

    /// <summary>
    /// Keeps TopInfoPanel one sorting order above this form whenever the order changes.
    /// </summary>
    public override void OnSortOrderChanged(int sortOrder)
    {
      base.OnSortOrderChanged(sortOrder);
      var instance = CoreHotFix.UI.Get<TopInfoPanel>();
      if (instance != null)
        instance.Canvas.sortingOrder = this.Canvas.sortingOrder + 1;
    }

    /// <summary>
    /// Drops the history callback and removes the dispatcher listeners using newly built delegates.
    /// These compare equal to the registered ones because they share the same target and method.
    /// </summary>
    public override void OnDispose()
    {
      base.OnDispose();
      CustomHelper.MonoBridge.GenerateOneRecordCallBack = null;
      var eventDispatcher = App.Make<IEventDispatcher>();
      eventDispatcher.RemoveListener(LifeSpecialSystem.ShowMiddleExam, new EventHandler(this.ShowMiddleExam));
      eventDispatcher.RemoveListener(LifeSpecialSystem.ShowHighExam, new EventHandler(this.ShowHighExam));
      eventDispatcher.RemoveListener(LifeSpecialSystem.ShowStrangeDream, new EventHandler(this.ShowStrangeDream));
      eventDispatcher.RemoveListener(LifeSpecialSystem.ShowMarriage, new EventHandler(this.ShowMarriage));
      eventDispatcher.RemoveListener(LifeSpecialSystem.ShowQingMeiZhuMaTalent, new EventHandler(ShowQingMeiZhuMaTalent));
      eventDispatcher.RemoveListener(LifeSpecialSystem.AnotherWayBecomeArt, new EventHandler(ShowAnotherWayBecomeArt));
      eventDispatcher.RemoveListener(LifeSpecialSystem.ShowSingExam, new EventHandler(this.ShowSingExam));
      eventDispatcher.RemoveListener(LifeSpecialSystem.ShowDanceExam, new EventHandler(this.ShowDanceExam));
      eventDispatcher.RemoveListener(LifeSpecialSystem.CarRaceRenewalThing, new EventHandler(this.CarRaceRenewalThing));
    }

    /// <summary>
    /// A name change only needs the button group refreshed.
    /// </summary>
    private void HandleNameChange(EventPlayerChangeName e)
    {
      m_MainButtonsUIGroup.Refesh();
    }

    /// <summary>
    /// After the year's logic finishes, this refreshes the buttons and advances YearEndState. A
    /// value of 1 becomes 2 and enables the next-year button; any other value, including 2 or 3,
    /// becomes 3. Every path asks the identity button to refresh by UI message.
    /// </summary>
    private void HandleEventYearLogicEnd(UIEventYearLogicEnd e)
    {
      RefreshInfo();
      if (YearEndState == 1)
      {
        m_MainButtonsUIGroup.SetNextYearBntState(true);
        YearEndState = 2;
      }
      else
      {
        YearEndState = 3;
      }

      CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
    }

    private void HandleUIRefresh(EventUIRefresh e)
    {
      RefreshInfo();
    }

    /// <summary>
    /// Debug start rebuilds the history list for the player's current age instead of the default
    /// -1.
    /// </summary>
    private void HandleDebug(EventDebugStart e)
    {
      RefreshInfo();
      GenerateAllRecords(LifePlayer.SelfPlayer.Age.Value);
    }

    private void ShowMiddleExam(object sender, EventArgs e)
    {
      ExamCenter.StartExam(EnumExam.Middle);
    }

    /// <summary>
    /// When HighChinese is set, the volunteer panel opens instead of the exam; otherwise the high
    /// exam starts.
    /// </summary>
    private void ShowHighExam(object sender, EventArgs e)
    {
      if (LifePlayer.SelfPlayer.HighChinese != null)
      {
        HidePlayerModel();
        CoreHotFix.UI.Open<StudentVoluntaryPanel>(OpenMode.TopSwitch);
      }
      else
        ExamCenter.StartExam(EnumExam.High);
    }

    /// <summary>
    /// The dream panel opens as a cover from inside the transition's loop callback.
    /// </summary>
    private void ShowStrangeDream(object sender, EventArgs e)
    {
      Debug.Log("奇异的梦触发");
      TransitonHelper.PlayTransition(EnumTransitonEffect.Toast1, onAnimationLoop: delegate(GameObject effect)
      {
        CoreHotFix.UI.Open<WonderfulDreamPanel>(OpenMode.Cover);
      }).Forget();
    }

    /// <summary>
    /// Creates a stranger of the same age and opposite gender, with one personality drawn using the
    /// fixed list {17}. The dialog's option makes that stranger a Partner friend and raises
    /// HideMiddleExam. The stranger is built before the dialog appears.
    /// </summary>
    private void ShowQingMeiZhuMaTalent(object sender, EventArgs e)
    {
      DebugDev.LogError("青梅竹马天赋触发");
      var personalityDatabase = DatabaseSet.GetDatabase<PersonalityDatabase>();
      var personalityNumber = 1;
      var specificPersonalityValue = new List<int> { 17 };
      var personality = personalityDatabase.GetRandomPersonality(personalityNumber, specificPersonalityValue);

      var gender = SelfPlayer.Gender == EnumGender.Female ? EnumGender.Male : EnumGender.Female;
      var npc = CustomHelper.GetSpecificStrangerData(SelfPlayer.Age.Value, gender, 100, personality[0],
          FixedRandom.Range(60, 80, true), false, false, false, 1, checkNPCExists: false);


      // The first title is the default and stays when both parents exist. With neither parent the
      // second title is used, with only the mother missing the third, and with only the father
      // missing the first.
      var parentTitle = "妈妈";
      if (SelfPlayer.Father == null && SelfPlayer.Mother == null)
      {
        parentTitle = "叔叔";
      }
      else
      {
        if (SelfPlayer.Father == null) parentTitle = "妈妈";
        if (SelfPlayer.Mother == null) parentTitle = "爸爸";
      }

      DialogFactory.Dialog(EnumDialogType.DefaultAnim, EnumDialogStyle.SystemNormal)
        .SetTitle("命运的相遇")
        .AddStrangerHeadRawImageAfterTitle(npc)
        .AddText($"你的{parentTitle}将一个小{CustomHelper.GetGenderStr(gender)}孩推到了你的面前，你看着对方的忽闪忽闪的眼睛，突然意识到这是一次命运的相逢")
        .AddOption(
          "交个朋友吧！",
          () =>
          {
            App.Make<Influence>().BecomeFriend(npc.data, EnumAppellation.Partner, npc.LikePercent);
            App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.HideMiddleExam);
          })
        .Show();
    }

    /// <summary>
    /// sender must be a boxed int: 1 uses the first-time texts and any other value the second-time
    /// texts. The living mother is asked first, then the living father; with neither, HideMarriage
    /// is raised at once and no dialog appears. Accepting leads to GotoBlindDate. Refusing shows a
    /// follow-up dialog that raises HideMarriage when confirmed, and writes a history record
    /// straight away.
    /// </summary>
    private void ShowMarriage(object sender, EventArgs e)
    {
      Debug.Log("父母催婚事件");
      // 父母中活着的其中一个
      var player = SelfPlayer.Mother;
      if (player == null || player.IsDead)
      {
        player = SelfPlayer.Father;
        // Property pattern: a dead father is dropped, and a null one stays null.
        if (player is { IsDead: true })
          player = null;
      }

      if (player == null)
      {
        App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.HideMarriage);
        return;
      }

      var marriageTime = (int)sender;
      var content = marriageTime == 1
        ? string.Format(Loc.GS("[Marriage.FirstTip]"), player.GetAppellationDescribe())
        : string.Format(Loc.GS("[Marriage.SecondTip]"),
          CustomHelper.GetGenderStr(SelfPlayer.Gender == EnumGender.Male ? EnumGender.Female : EnumGender.Male),
          player.GetAppellationDescribe());

      DialogFactory.Dialog(EnumDialogType.DefaultAnim, EnumDialogStyle.SystemNormal)
        .SetTitle(Loc.GS("[Marriage.Title]"))
        .AddText(content)
        .AddOption(
          string.Format(Loc.GS("[Marriage.OK]"), player.GetAppellationDescribe()),
          () =>
          {
            GotoBlindDate(player, marriageTime);
          })
        .AddOption(
          Loc.GS("[Marriage.Defuse]"),
          () =>
          {
            var content2 = marriageTime == 1
              ? string.Format(Loc.GS("[Marriage.FirstDefuse]"), player.GetAppellationDescribe())
              : string.Format(Loc.GS("[Marriage.SecondDefuse]"), player.GetAppellationDescribe());
            DialogFactory.Dialog(EnumDialogType.DefaultAnim, EnumDialogStyle.SystemNormal)
                .SetTitle(Loc.GS("[Marriage.Title]"))
                .AddText(content2)
                .AddOption(Constant.LocStr.OK, () =>
                {
                  App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.HideMarriage);
                })
                .Show(sfxAudio: EnumSfxAudio.shuchuyinxiao);

            var recordMsg = string.Format(marriageTime == 1
                              ? Loc.GS("[History.FirstBlideDate]")
                              : Loc.GS("[History.SecondBlideDate]"), player.GetAppellationDescribe())
                          + (marriageTime == 1
                              ? Loc.GS("[History.FirstBlideDateRefuse]")
                              : string.Format(Loc.GS("[History.SecondBlideDateRefuse]"), player.GetAppellationDescribe()));
            Life.CurrentLife.HistoryRecordAdd(recordMsg);
          })
        .Show(sfxAudio: EnumSfxAudio.shuchuyinxiao);
    }

    /// <summary>
    /// Shows a blind date with a generated stranger of the opposite gender. The stranger's age is
    /// the player's age plus FixedRandom.Range(-3, 3), clamped to 23..100, so a 20-year-old drawing
    /// +1 meets a 23-year-old. Greeting creates the stranger as a Partner, marks the blind date
    /// accepted and records it. Running away shows a second dialog and marks the date refused. Both
    /// paths raise HideMarriage and write history.
    /// </summary>
    private async void GotoBlindDate(global::SecondLife.Data.LifePlayer player, int times)
    {
      var footPrefab = DatabaseSet.GetAsset<GameObject>("NpcButton");
      var age = CustomHelper.Clamp(SelfPlayer.Age.Value + FixedRandom.Range(-3, 3), 23, 100);
      var stranger = CustomHelper.GetBlindDataNpcData(SelfPlayer,
        SelfPlayer.Gender == EnumGender.Female ? EnumGender.Male : EnumGender.Female, age);

      DialogFactory.Dialog(EnumDialogType.DefaultAnim, EnumDialogStyle.SystemNormal)
        .SetTitle(Loc.GS("[Marriage.Date]"))
        .AddText(string.Format(Loc.GS("[Marriage.DateContent]"), player.GetAppellationDescribe()))
        .AddStrangerHeadRawImageAfterTitle(stranger)
        .AddText($"{stranger.data.LastName}{stranger.data.FirstName}")
        .AddText(string.Format(Loc.GS("[InfoUIGroupLogic.jobFormat]"), stranger.data.JobName))
        .AddOption(Loc.GS("[Marriage.Hello]"), () =>
        {
          var hateValue = 0;
          var appearance = SelfPlayer.SumLooks;
          // SumLooks up to 60 draws 40-50, up to 80 draws 50-60, and above that 60-70; the exact
          // bounds follow FixedRandom.Range.
          if (appearance <= 60)
            hateValue = FixedRandom.Range(40, 50);
          else if (appearance <= 80)
            hateValue = FixedRandom.Range(50, 60);
          else
            hateValue = FixedRandom.Range(60, 70);

          var newPlayer = LifeEventHelper.CreatePlayer(stranger);
          LifePlayer.ChangeAppellation(newPlayer, EnumAppellation.Partner, hateValue);
          LifePlayer.MarriageBlindDate(player, true);
          App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.HideMarriage);

          var recordMsg = string.Format(times == 1
                            ? Loc.GS("[History.FirstBlideDate]")
                            : Loc.GS("[History.SecondBlideDate]"), player.GetAppellationDescribe())
                        + string.Format(Loc.GS("[History.BlideDateOK]"), newPlayer.FullName);
          Life.CurrentLife.HistoryRecordAdd(recordMsg);
        })
        .AddOption(Loc.GS("[Marriage.Run]"), () =>
        {
          DialogFactory.Dialog(EnumDialogType.DefaultAnim, EnumDialogStyle.SystemNormal)
            .SetTitle(Loc.GS("[Marriage.Dispoint]"))
            .AddText(string.Format(Loc.GS("[Marriage.DispointTip]"), player.GetAppellationDescribe()))
            .AddOption(Constant.LocStr.OK, () =>
            {
              LifePlayer.MarriageBlindDate(player, false);
              App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.HideMarriage);

              var recordMsg = string.Format(times == 1
                                ? Loc.GS("[History.FirstBlideDate]")
                                : Loc.GS("[History.SecondBlideDate]"), player.GetAppellationDescribe())
                            + string.Format(Loc.GS("[History.FirstBlideDateRun]"), player.GetAppellationDescribe());
              Life.CurrentLife.HistoryRecordAdd(recordMsg);
            })
            .Show();
        })
        .Show();
    }

    /// <summary>
    /// sender is the dead pet. Its owner is looked up by ID, its breed supplies the dead icon, and
    /// the same message goes to both the dialog and the history.
    /// </summary>
    private void OnPetDead(object sender, EventArgs eventArgs)
    {
      var pet = (LifePlayer.PetData)sender;
      var owner = CustomHelper.FindPlayer(p => p.ID == pet.OwnerId);
      var petBreed = DatabaseSet.GetDatabase<PetDatabase>().FindPetBreed(pet.SpeciesId, pet.BreedId);
      var recordMsg = string.Format(Loc.GS("[Pet.Die]"), owner.GetAppellationName(), pet.Name, pet.Age.Value);
      DialogFactory
        .Dialog(EnumDialogType.SelectAnim, EnumDialogStyle.HitFace, defaultStyleParam: 0)
        .SetTitle(Constant.LocStr.BadNew)
        .AddImageReferenceWithStyle(
          petBreed.DeadIcon,
          EnumDialogStyle.HitFace, height: 0)
        .AddText(recordMsg)
        .Show(sfxAudio: EnumSfxAudio.shuchuyinxiao);
      Life.CurrentLife.HistoryRecordAdd(recordMsg);
    }

    /// <summary>
    /// sender is the finished note text.
    /// </summary>
    private void OnPetAutoHaveBaby(object sender, EventArgs eventArgs)
    {
      DialogFactory
        .Dialog(EnumDialogType.SelectAnim, EnumDialogStyle.SystemNormal, defaultStyleParam: 0)
        .SetTitle(Loc.GS("[Event.Note]"))
        .AddText((string)sender)
        .Show();
    }

    /// <summary>
    /// sender is the activity type. An activity absent from the current city's list, or switched
    /// off for the player, does nothing; otherwise the model is hidden before the matching panel
    /// opens. Several activities share a panel and pass a parameter to tell them apart. The
    /// coffee-bar panel gets the activity, the real-estate panel gets true only for developers, and
    /// the matchmaking panel always gets true.
    /// </summary>
    private void OnOpenPanel(object sender, EventArgs args)
    {
      var activitiesType = (EnumActivitiesType)sender;

      // 活动如果不在可用列表中或者没有通过开关都不打开。
      if (!SelfPlayer.CurrentCityDefinition.AviliableActivities.Contains(activitiesType) || !SelfPlayer.IsActivityEnabled(activitiesType))
        return;

      HidePlayerModel();

      switch (activitiesType)
      {
        case EnumActivitiesType.HospitalMinor:
        case EnumActivitiesType.HospitalBetterWithIssues:
        case EnumActivitiesType.HospitalBetter:
          CoreHotFix.UI.Open<HospitalPanel>(OpenMode.TopSwitch);

          break;
        case EnumActivitiesType.CreditUnion:
          CoreHotFix.UI.Open<BankChooseServicesPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.BankBoss:
          CoreHotFix.UI.Open<BankFinancialPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.MallComplex:
          CoreHotFix.UI.Open<MaketPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.Gym:
          CoreHotFix.UI.Open<GymPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.BookStore:
          CoreHotFix.UI.Open<BookStorePanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.BookStoreExpensive:
          CoreHotFix.UI.Open<BookStoreCoffeeBarPanel>(OpenMode.TopSwitch, EnumActivitiesType.BookStoreExpensive);
          break;
        case EnumActivitiesType.Store3CBetter:
          CoreHotFix.UI.Open<Store3CPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.SmallConvenienceStore:
          CoreHotFix.UI.Open<SnackStorePanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.JDMall:
          CoreHotFix.UI.Open<MaketPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.Cinema:
          CoreHotFix.UI.Open<CinemaPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.SubwayStations:
          CoreHotFix.UI.Open<ChooseStationPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.TeaHouse:
          CoreHotFix.UI.Open<BookStoreCoffeeBarPanel>(OpenMode.TopSwitch, EnumActivitiesType.TeaHouse);
          break;
        case EnumActivitiesType.Pharmacy:
          CoreHotFix.UI.Open<PharmacyPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.TourismAgency:
          CoreHotFix.UI.Open<TravelPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.TrainStation:
          CoreHotFix.UI.Open<ChooseStationPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.RealEstateAgents:
          CoreHotFix.UI.Open<RealEstateDevelopersPanel>(OpenMode.TopSwitch, false);
          break;
        case EnumActivitiesType.RealEstateDevelopers:
          CoreHotFix.UI.Open<RealEstateDevelopersPanel>(OpenMode.TopSwitch, true);
          break;
        case EnumActivitiesType.PetHospital:
          // Pet services need a living pet; without one, a dialog explains this and no panel
          // opens.
          if (SelfPlayer.CheckHaveAlivePet())
            CoreHotFix.UI.Open<PetHospitalPanel>(OpenMode.TopSwitch);
          else
            DialogFactory.Dialog(EnumDialogType.SelectAnim, EnumDialogStyle.SystemNormal)
                .SetTitle(Constant.LocStr.PetHospital)
                .AddText(string.Format(Loc.GS("[Activity.CanGetInWithNoPetFormat]"), Constant.LocStr.PetHospital))
                .Show(sfxAudio: EnumSfxAudio.shuchuyinxiao);

          break;
        case EnumActivitiesType.PetGrooming:
          if (SelfPlayer.CheckHaveAlivePet())
            CoreHotFix.UI.Open<PetGroomingPanel>(OpenMode.TopSwitch);
          else
            DialogFactory.Dialog(EnumDialogType.SelectAnim, EnumDialogStyle.SystemNormal)
                .SetTitle(Constant.LocStr.PetHospital)
                .AddText(string.Format(Loc.GS("[Activity.CanGetInWithNoPetFormat]"), Constant.LocStr.PetGrooming))
                .Show(sfxAudio: EnumSfxAudio.shuchuyinxiao);

          break;
        case EnumActivitiesType.DepartmentGarage:
          CoreHotFix.UI.Open<ServiceCenterPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.VillageXiangZhenZhengFu:
          CoreHotFix.UI.Open<VillageOfficePanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.TalentMarket:
          // Players with no university name go to the general talent market; those with one go to
          // company selection.
          if (string.IsNullOrEmpty(SelfPlayer.UniversityName))
            CoreHotFix.UI.Open<TalentMarketPanel>(OpenMode.TopSwitch);
          else
            CoreHotFix.UI.Open<TalentMarketChooseCompanyPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.Park1:
        case EnumActivitiesType.Park2:
        case EnumActivitiesType.Park3:
          CoreHotFix.UI.Open<ParkPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.DatingAndGambling:
          CoreHotFix.UI.Open<MatchmakingCornerPanel>(OpenMode.TopSwitch, true);
          break;
        case EnumActivitiesType.DriverTestCenter:
          CoreHotFix.UI.Open<DriveTestCenterPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.Park4:
          CoreHotFix.UI.Open<ParkPanel>(OpenMode.TopSwitch);
          break;
        case EnumActivitiesType.RollingChestServiceStation:
          break;
        // Unmapped activities only log an error, and the model stays hidden.
        default:
          Debug.LogError($"请补充{activitiesType}对应界面的跳转方法");
          break;
      }
    }

    /// <summary>
    /// Registers the form's UI messages and life events. It is called from OnInit after the bars
    /// and history exist, because the attribute handlers feed AddPropertyEvent. Each attribute
    /// message carries the change as an int delta, and the old value is derived from the current
    /// one: Health at 50 with data 10 animates from 40 to 50.
    /// </summary>
    private void RegisterUIMessage()
    {
      SelfPlayer?.RegisterUIMsgAction();
      this.RegisterUIMessageReceiver("ChangeModelFat", data => this.ChangeModelFat((float)data));
      this.RegisterUIMessageReceiver("ChangeModelCloth", data => this.ChangeModelCloth((EnumModelClothType)data));
      CustomHelper.LifeEventDispatcherRegiter("RefreshMainPanelInfo", delegate { this.RefreshInfo(); });
      this.RegisterUIMessageReceiver("ReInitMainModel", data => InitMainModel().Forget());
      // Lock belongs to the form base; this message sets it from a bool.
      this.RegisterUIMessageReceiver("ChangeMainLock", data => Lock = (bool)data);

      // 属性改变事件
      RegisterUIMessageReceiver(Constant.UIMsg.RefreshHealth,
        data => { AddPropertyEvent(EnumPropertyUI.Health, LifePlayer.SelfPlayer.Health.Value - (int)data, LifePlayer.SelfPlayer.Health.Value); });
      RegisterUIMessageReceiver(Constant.UIMsg.RefreshMood,
        data => { AddPropertyEvent(EnumPropertyUI.Mood, LifePlayer.SelfPlayer.Mood.Value - (int)data, LifePlayer.SelfPlayer.Mood.Value); });
      RegisterUIMessageReceiver(Constant.UIMsg.RefreshEQ,
        data => { AddPropertyEvent(EnumPropertyUI.EQ, LifePlayer.SelfPlayer.EQ.Value - (int)data, LifePlayer.SelfPlayer.EQ.Value); });
      CoreHotFix.UI.RegisterUIMessageReceiver(Constant.UIMsg.RefreshIQ,
        data => { AddPropertyEvent(EnumPropertyUI.IQ, LifePlayer.SelfPlayer.IQ.Value - (int)data, LifePlayer.SelfPlayer.IQ.Value); });
      RegisterUIMessageReceiver(Constant.UIMsg.RefreshVirtue,
        data => { AddPropertyEvent(EnumPropertyUI.Virtue, LifePlayer.SelfPlayer.Virtue.Value - (int)data, LifePlayer.SelfPlayer.Virtue.Value); });
      RegisterUIMessageReceiver(Constant.UIMsg.RefreshLooks,
        data => { AddPropertyEvent(EnumPropertyUI.Looks, LifePlayer.SelfPlayer.Looks.Value - (int)data, LifePlayer.SelfPlayer.Looks.Value); });

      CustomHelper.LifeEventDispatcherRegiter(
        Constant.UIMsg.SelfGetSick,
        (sender, args) =>
        {
          // sender pairs the display text with the sickness; the sickness's icon and data go into
          // the dialog.
          var tpSick = (KeyValuePair<string, Sick>)sender;
          var recordMsg = Loc.GS("[History.GoHospital]");
          DialogFactory
            .Dialog(EnumDialogType.SelectAnim, EnumDialogStyle.SystemNormal, defaultStyleParam: 0)
            .SetTitle(Constant.LocStr.BadNew)
            .AddImageReferenceAfterTitle(tpSick.Value.Icon, fullWidth: true)
            .AddText(tpSick.Key + recordMsg, false, true, tpSick.Value)
            .Show(EnumDialogPriorityType.Normal);
        });
      CustomHelper.LifeEventDispatcherRegiter(
        Constant.UIMsg.SelfCure,
        (sender, args) =>
        {
          var tpSick = (KeyValuePair<string, Sick>)sender;
          DialogFactory
           .Dialog(EnumDialogType.SelectAnim, EnumDialogStyle.SystemNormal, defaultStyleParam: 0)
           .SetTitle(Constant.LocStr.GoodNew)
           .AddImageReferenceAfterTitle(DatabaseSet.GetDatabase<SickDatabase>().CureIcon, fullWidth: true)
           .AddText(tpSick.Key)
           .Show(EnumDialogPriorityType.Normal);
        });
      CustomHelper.LifeEventDispatcherRegiter(
        Constant.UIMsg.PetGetSickTip,
        (sender, args) =>
        {
          var tpPetSick = (KeyValuePair<string, PetSick>)sender;

          var sickMsg = string.Format(Loc.GS("[Pet.MyPetGetSick]"), tpPetSick.Key, tpPetSick.Value.Name);
          DialogFactory
            .Dialog(EnumDialogType.SelectAnim, EnumDialogStyle.SystemNormal, defaultStyleParam: 0)
            .SetTitle(Constant.LocStr.BadNew)
            .AddImageReferenceAfterTitle(tpPetSick.Value.Icon, fullWidth: true)
            .AddText(sickMsg)
            .Show(EnumDialogPriorityType.Normal);
        });

      // A null sender shows the model after the reset; otherwise the bool decides.
      CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.ResetMainModelTransform, (sender, args) =>
      {
        if (sender != null)
          ResetMainModelTransform((bool)sender);
        else
          ResetMainModelTransform();
      });
      CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.StartDeathReview, (sender, args) =>
      {
        HidePlayerModel();
        CoreHotFix.UI.Open<DeathReviewPanel>(OpenMode.TopSwitch);
      });
      RegisterUIMessageReceiver("OpenWeddingPlanPanel", data => { OpenWeddingPlanPanel((bool)data); });
      // The event name is built from the player's ID at registration time, so it follows the
      // costume item of whoever was the player then. A null sender shows nothing.
      CustomHelper.LifeEventDispatcherRegiter(
        string.Format(Constant.UIMsg.PetInteractItemChangeFormat,
          SelfPlayer.ID, EnumPetItem.Costumes),
        (sender, args) =>
        {
          if (sender != null)
          {
            DialogFactory
              .Dialog(EnumDialogType.SelectAnim, EnumDialogStyle.SystemNormal, defaultStyleParam: 0)
              .SetTitle("宠物装扮")
              .AddText("你买的" + (string)sender + "坏掉了，再去买件新的吧！", false, true)
              .Show(EnumDialogPriorityType.High, sfxAudio: EnumSfxAudio.shuchuyinxiao);
          }
        }, true);
      CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.RefreshMainPropertyUI, (sender, args) => RefreshPropertyUI());
    }

    private void RefreshInfo()
    {
      this.m_MainButtonsUIGroup.Refesh();
    }

    /// <summary>
    /// Replays every animation still marked by a non-null Cancellation. Finished animations have
    /// cleared their token and are skipped.
    /// </summary>
    private void RefreshPropertyUI()
    {
      foreach (var pair in PropertyUIEvents)
      {
        // 如果正在动画中则刷新
        if (pair.Value.Cancellation != null)
          SetPropertyUIAnimation(pair.Key, pair.Value);
      }
    }

    public void HidePlayerModel()
    {
      ShowMainModel(false);
    }

    /// <summary>
    /// A dead player's model is always hidden, whatever show says. Otherwise the model root follows
    /// show when the model exists.
    /// </summary>
    private void ShowMainModel(bool show)
    {
      if (LifePlayer.SelfPlayer.IsDead)
      {
        MainModel?.Root.gameObject.SetActive(false);
        return;
      }
      if (MainModel != null)
        MainModel?.Root?.gameObject.SetActive(show);
    }

    private void OpenWeddingPlanPanel(bool isUrge)
    {
      CoreHotFix.UI.Open<WeddingPlanPanel>(OpenMode.Cover, isUrge);
    }
    
    /// <summary>
    /// Picks the tombstone screen from the life's TombstonePanelIdx. A value of 0 or any unknown
    /// value opens the plain tombstone, 1 to 3 open their own panels, and 4, 5 and 6 all open the
    /// tape panel.
    /// </summary>
    public void OpenTombstoneByIdx(OpenMode openMode=OpenMode.TopSwitch)
    {
      switch(Life.CurrentLife.TombstonePanelIdx)
      {
        case 0:
          CoreHotFix.UI.Open<TombstonePanel>(openMode);
          break;
        case 1:
          CoreHotFix.UI.Open<TombstoneArchivesPanel>(openMode);
          break;
        case 2:
          CoreHotFix.UI.Open<TombstoneCrystalBallPanel>(openMode);
          break;
        case 3:
          CoreHotFix.UI.Open<TombstoneProjectionHallPanel>(openMode);
          break;
        case 4:
          CoreHotFix.UI.Open<TombstoneTapePanel>(openMode);
          break;
        case 5:
          CoreHotFix.UI.Open<TombstoneTapePanel>(openMode);
          break;
        case 6:
          CoreHotFix.UI.Open<TombstoneTapePanel>(openMode);
          break;
        default:
          CoreHotFix.UI.Open<TombstonePanel>(openMode);
          break;
      }
    }
    private void ShowSingExam(object sender, EventArgs e)
    {
      ExamCenter.StartExam(EnumExam.Sing);
    }

    private void ShowDanceExam(object sender, EventArgs e)
    {
      ExamCenter.StartExam(EnumExam.Dance);
    }

    /// <summary>
    /// sender must be a boxed int, read as hate. The talent bonus is added to a base of 50 for the
    /// probability check, so a bonus of 10 tests SatisfyProbility(60). The talk needs a living
    /// mother, or failing that a living father; otherwise the art choice is set to None and the
    /// trigger is cleared.
    /// </summary>
    private void ShowAnotherWayBecomeArt(object sender, EventArgs e)
    {
      var player = SelfPlayer;
      var hate = (int)sender;
      var value = Life.CurrentLife.TalentValue.SpecialLiangShouZhunBei.AddShowArtTestRate;
      if (value > 0)
      {
        DebugDev.LogError($"触发两手准备天赋,选择艺考加成{value}");
      }
      if (player == SelfPlayer)
      {
        var parent = SelfPlayer.Mother;
        if (parent == null || parent.IsDead)
          parent = SelfPlayer.Father;
        if (parent != null && !parent.IsDead)
        {
          var trigger = false;
          // If the player is already in art training, any one of singing 25+, dancing 25+, hate
          // below 300 or a passing roll triggers the talk. If not, hate must be below 300 and the
          // roll must also pass.
          if (SelfPlayer.JoinArtTrainType!=ArtType.None)
          {
            if (SelfPlayer.SingAbility.Value >= 25 || SelfPlayer.DanceAbility.Value >= 25 ||
                hate < 300 || CustomHelper.SatisfyProbility(50 + value))
              trigger = true;
          }
          else
          {
            if (hate < 300 && CustomHelper.SatisfyProbility(50 + value))
              trigger = true;
          }
          // While DebugClose is false, the talk is always shown whatever the rolls gave.
          if (!SecondLife.Helper.CustomHelper.DebugClose)
          {
            trigger = true;
          }
          if (trigger)
          {
            var des = $"今天{parent.GetAppellationName()}开完家长会回到家突然拉住你，认真的询问你想不想当<color=#BB58D1><b>艺术特长生</b></color>，这样未来可以参加<color=#BB58D1><b>艺考</b></color>，或许更加适合你";
            DialogFactory.Dialog(EnumDialogType.DefaultAnim, EnumDialogStyle.FlowerChoose).SetTitle("另一条路")
              .AddPlayerHeadRawImageAfterTitle(parent)
              .AddText(des)
              .AddOption("我愿意",
                () =>
                {
                  // Agreeing without a training type opens the training picker. If a type is
                  // already chosen, the talk is written to history and the trigger is cleared
                  // instead.
                  if (SelfPlayer.JoinArtTrainType ==ArtType.None)
                  {
                    var trainings =
                      global::SecondLife.Data.Life.CurrentLife.GetArtAvailableTrainings(SelfPlayer.JoinArtTrainType);
                    CoreHotFix.UI.Open<ArtTrainPanel>(OpenMode.Cover, trainings);
                  }
                  else
                  {
                    var awardDes =
                      $"今天{parent.GetAppellationName()}开完家长会回到家突然拉住你，认真的询问你想不想当艺术特长生，这样未来可以参加艺考，或许更加适合你";
                    Life.CurrentLife.HistoryRecordAdd(awardDes);  
                    Life.CurrentLife.HistoryRecordAdd($"我想了想，觉得{parent.GetAppellationName()}的提议不妨为一种选择，便答应了{parent.GenderProxy}，走上了成为艺术生的道路");
                    Life.CurrentLife.ClearTirggerBehavior(Constant.LocStr.ChooseToBeArtStudent);
                  }
                })
              .AddOption("我不愿意",
                () =>
                {
                  Life.CurrentLife.HistoryRecordAdd(des);
                  Life.CurrentLife.HistoryRecordAdd($"我对艺术一窍不通也不感兴趣，{parent.GetAppellationName()}的提议无法吸引我，我拒绝了{parent.GenderProxy}");
                  player.ChooseArt(SelfPlayer, ArtType.None);
                  Life.CurrentLife.ClearTirggerBehavior(Constant.LocStr.ChooseToBeArtStudent);
                })
              .Show();
          }
          else
          {
            // When the talk does not trigger, the art path is declined without a dialog and the
            // trigger is cleared, as when no parent is available.
            player.ChooseArt(SelfPlayer, ArtType.None);
            Life.CurrentLife.ClearTirggerBehavior(Constant.LocStr.ChooseToBeArtStudent);
          }
        }
        else
        {
          player.ChooseArt(SelfPlayer, ArtType.None);
          Life.CurrentLife.ClearTirggerBehavior(Constant.LocStr.ChooseToBeArtStudent);
        }
      }
    }

    private void CarRaceRenewalThing(object sender, EventArgs e)
    {
      SelfPlayer.CarRaceSignContract(SelfPlayer);
    }

    /// <summary>
    /// Releases the prison and relationship forms when the player leaves prison.
    /// </summary>
    private void OutPrisonReleaseUI(object sender, EventArgs e)
    {
      CoreHotFix.UI.Release<PrisonActivityUIForm>();
      CoreHotFix.UI.Release<PrisonCareerPanel>();
      CoreHotFix.UI.Release<RelationshipPanel>();
    }
    #region Gen Field
    /// <summary>
    /// Binds the fields by child path, so MainButtons, HistoryRecord, Property and
    /// ModelRoot/MainModel must exist under this form. Every other method here uses these fields.
    /// </summary>
    public override void InstallField()
    {
      base.InstallField();
      m_MainButtonsUIGroup = new MainButtonsUIGroup();
      m_MainButtonsUIGroup.BindGameObject(Transform.Find("MainButtons").gameObject);
      m_MainButtonsUIGroup.BindParent(this);
      m_HistoryRecordLoopVerticalScrollRect = Transform.Find("HistoryRecord").GetComponent<LoopVerticalScrollRect>();
      m_PropertyGridLayoutGroup = Transform.Find("Property").GetComponent<GridLayoutGroup>();
      m_MainModelTransform = Transform.Find("ModelRoot/MainModel").GetComponent<Transform>();
    }

    /// <summary>
    /// These overrides forward the form's init, update, open and dispose steps to the button group.
    /// </summary>
    public override void InitSubUIGroup(object userData)
    {
      base.InitSubUIGroup(userData);
      m_MainButtonsUIGroup.OnInit(userData);
    }

    public override void UpdateSubUIGroup()
    {
      base.UpdateSubUIGroup();
      m_MainButtonsUIGroup.OnUpdate();
    }

    public override void OpenSubUIGroup(object userData)
    {
      base.OpenSubUIGroup(userData);
      m_MainButtonsUIGroup.OnFormOpen(userData);
    }

    public override void DisposeSubUIGroup()
    {
      base.DisposeSubUIGroup();
      m_MainButtonsUIGroup.Release();
    }

    #endregion
  }
}
