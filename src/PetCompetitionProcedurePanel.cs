/*
 * Runs a pet contest as a chain of timed UI animations: a sponsor intro, move selection,
 * performance and judging, a rest break, a second sponsor spot, a card-by-card ranking reveal, and
 * a reward dialog. OnOpen unpacks the pet and contest type, then StartProcedure begins the chain.
 * Each stage starts the next through a Forget call or a callback rather than returning to a
 * caller. Stages share fields: the sponsor and its line, the player's contestant number, the
 * ranking list, and cancellation sources that let taps or timers cut a stage short. A choose-move
 * timeout leaves through UIEndProcess and never reaches settlement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Data.AchievementTask;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCustomTip;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDeathReview;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifePet;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using static Wingjoy.Framework.Runtime.HotFix.CoreHotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using Random = UnityEngine.Random;
using PetData = SecondLife.Data.LifePlayer.PetData;

namespace HotFixUIForm
{
	/// <summary>
	/// A single panel drives the whole contest. Its stages communicate only through the fields
	/// below and the tasks each stage starts, so a change to one stage's exit affects when the next
	/// one begins.
	/// </summary>
	[UIPrefabName(Name = "PetCompetitionProcedurePanel")]
	public class PetCompetitionProcedurePanel : UIFormBase
	{

		/// <summary>
		/// Sponsor picked in RefreshMubu. AdvertisingBeforeRank compares it by reference with the
		/// second sponsor so the same line is not spoken twice.
		/// </summary>
		private PetContestAdvertising advertising;
		/// <summary>
		/// Sponsor line spoken in the opening intro. It is kept so the post-show sponsor spot can
		/// avoid repeating it.
		/// </summary>
		private string advertisingDesc;
		private PetData pet;
		private PetModelData petModel;
		private GameObject petSkillItem;
		private SpriteAtlas iconAtlas;
		/// <summary>
		/// Chooses which grade range, BeautyContestGrade or TrainContestGrade, feeds both the flame
		/// preview and the real score. It also chooses which compatibility pool GetTrainName draws
		/// opponent move names from.
		/// </summary>
		private EnumPetContest contestType;
		
		
		/// <summary>
		/// Player's contestant number, drawn once in ChooseMove. It appears in the host texts and
		/// rank cards, and PrepareRankData keeps it away from the opponents' numbers.
		/// </summary>
		private int myNumber;
		/// <summary>
		/// One source stops every blinking loop. It is created in LoadPetProcess, reused by
		/// PulishRankProcess and cancelled in UIEndProcess, so it must exist before the rank stage
		/// reads its token.
		/// </summary>
		private CancellationTokenSource blingSource;

		/// <summary>
		/// Cancelled by OnItemClick so that ChooseMoveCountDown stops before it can show the
		/// timeout dialog.
		/// </summary>
		private CancellationTokenSource chooseMoveCountDownSource;

		/// <summary>
		/// Governs the ranking reveal. The skip button cancels it, which stops the card loop and
		/// any tween or delay awaiting its token.
		/// </summary>
		private CancellationTokenSource rankProcessSource;

		/// <summary>
		/// Mood bonus passed to PetGetMedal. It is reset to 0 before each reveal and set to 5 only
		/// when the player celebrates their own card.
		/// </summary>
		private int extraMoodValue;
		/// <summary>
		/// Resolved from the container on every access rather than cached.
		/// </summary>
		private IFixedRandom fixedRandom => App.Make<IFixedRandom>();
		/// <summary>
		/// The three entries shown in the ranking reveal, rebuilt by PrepareRankData. After
		/// sorting, each is given a medal by its position.
		/// </summary>
		private List<PetCompetitionRankData> allRankData;

		/// <summary>
		/// Set by the skip button. SettlementProcess then waits for the ranking window to close
		/// before destroying models.
		/// </summary>
		private bool isSkipRankProcess;
		
		/// <summary>
		/// Per-card ten-second countdown. It is recreated for each card, and both ranking buttons
		/// cancel it.
		/// </summary>
		private CancellationTokenSource rankCountDownSource;

		/// <summary>
		/// Cleared when the ranking window opens and set by that window's close callback.
		/// SettlementProcess polls it.
		/// </summary>
		private bool rankUIWindowClosed;

		[SerializeField]
		private Canvas m_PetCompetitionProcedurePanelCanvas;
		[SerializeField]
		private Animator m_MubuAnimator;
		[SerializeField]
		private SpriteRenderer m_LSpriteRenderer;
		[SerializeField]
		private SpriteRenderer m_NSpriteRenderer;
		[SerializeField]
		private SpriteRenderer m_RSpriteRenderer;
		[SerializeField]
		private Canvas m_HostRootCanvas;
		[SerializeField]
		private CanvasGroup m_HostRootCanvasGroup;
		[SerializeField]
		private RectTransform m_HostTalkRectTransform;
		[SerializeField]
		private TextMeshProUGUI m_HostNameTextMeshProUGUI;
		[SerializeField]
		private RectTransform m_TapRectTransform;
		[SerializeField]
		private TextMeshProUGUI m_HostContentTextMeshProUGUI;
		[SerializeField]
		private RectTransform m_HostIconRectTransform;
		[SerializeField]
		private TextMeshProUGUI m_ZanzhuPrefixTextMeshProUGUI;
		[SerializeField]
		private Image m_ZanzhuIconImage;
		[SerializeField]
		private TextMeshProUGUI m_CompanyNameTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_ZanzhuBackFixTextMeshProUGUI;
		[SerializeField]
		private Button m_TapContinueButton;
		[SerializeField]
		private RectTransform m_GameRectTransform;
		[SerializeField]
		private Image m_RightLightImage;
		[SerializeField]
		private Image m_LeftLightImage;
		[SerializeField]
		private RawImage m_PetRawRawImage;
		[SerializeField]
		private Image m_TopBlingImage;
		[SerializeField]
		private Image m_StageBlingImage;
		[SerializeField]
		private Image m_WaitBoardImage;
		[SerializeField]
		private TextMeshProUGUI m_PlayerInfoTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_ThinkingTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_LetsWaitTextMeshProUGUI;
		[SerializeField]
		private Image m_ChooseMoveRootImage;
		[SerializeField]
		private RectTransform m_MoveAnimRootRectTransform;
		[SerializeField]
		private ScrollRect m_PetMoveRootScrollRect;
		[SerializeField]
		private Image m_FillValueImage;
		[SerializeField]
		private TextMeshProUGUI m_TimeLeftTextMeshProUGUI;
		[SerializeField]
		private RectTransform m_GradeRootRectTransform;
		[SerializeField]
		private Image m_GradeBoardImage;
		[SerializeField]
		private TextMeshProUGUI m_GradeLabelTextMeshProUGUI;
		[SerializeField]
		private RectTransform m_LeftGradeRectTransform;
		[SerializeField]
		private TextMeshProUGUI m_LeftContentTextMeshProUGUI;
		[SerializeField]
		private Image m_LeftNoImage;
		[SerializeField]
		private RectTransform m_MidGradeRectTransform;
		[SerializeField]
		private TextMeshProUGUI m_MidContentTextMeshProUGUI;
		[SerializeField]
		private Image m_MidNoImage;
		[SerializeField]
		private RectTransform m_RigthGradeRectTransform;
		[SerializeField]
		private TextMeshProUGUI m_RightContentTextMeshProUGUI;
		[SerializeField]
		private Image m_RightNoImage;
		[SerializeField]
		private RectTransform m_FinalGradeRectTransform;
		[SerializeField]
		private TextMeshProUGUI m_FinalContentTextMeshProUGUI;
		[SerializeField]
		private Image m_MidRestImage;
		[SerializeField]
		private Canvas m_MidRestCanvas;
		[SerializeField]
		private Image m_DialogRootImage;
		[SerializeField]
		private TextMeshProUGUI m_MidRestLabelTextMeshProUGUI;
		[SerializeField]
		private Button m_ConfirmRestButton;
		[SerializeField]
		private RectTransform m_PublishRankRectTransform;
		[SerializeField]
		private CanvasGroup m_PublishRankCanvasGroup;
		[SerializeField]
		private RawImage m_RankRawRawImage;
		[SerializeField]
		private CanvasGroup m_OtherRankUIRootCanvasGroup;
		[SerializeField]
		private TextMeshProUGUI m_RankLabelTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_RankContentTextMeshProUGUI;
		[SerializeField]
		private Image m_RankMedalImage;
		[SerializeField]
		private Button m_GreenButton;
		[SerializeField]
		private TextMeshProUGUI m_GreenLabelTextMeshProUGUI;
		[SerializeField]
		private Button m_PinkButton;
		[SerializeField]
		private TextMeshProUGUI m_PinkLabelTextMeshProUGUI;
		[SerializeField]
		private Image m_RankCountdownImage;
		[SerializeField]
		private Image m_RankFillImage;
		[SerializeField]
		private TextMeshProUGUI m_RankCountLabelTextMeshProUGUI;
		[SerializeField]
		private RectTransform m_PetApplauseRectTransform;
		[SerializeField]
		private RectTransform m_CongradulateRectTransform;
		
		/// <summary>
		/// The skill item prefab and icon atlas are loaded once per panel instance. LoadChooseItem
		/// and ShowRankUI reuse them on every open.
		/// </summary>
		public override void OnInit(object userData)
		{
			base.OnInit(userData);
			
			petSkillItem = DatabaseSet.GetAsset<GameObject>("PetSkillItem");
			iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
		}

		/// <summary>
		/// userData must be a boxed KeyValuePair&lt;PetData, EnumPetContest&gt;; any other value
		/// throws at the unboxing cast. Because the method is async void, the code that opens the
		/// panel does not wait for the intro.
		/// </summary>
		public override async void OnOpen(object userData)
		{
			base.OnOpen(userData);
			var data = (KeyValuePair<PetData, EnumPetContest>) userData;
			pet = data.Key;
			// The UI model has to exist before the procedure starts, because every later stage
			// renders or animates it through petModel.
			petModel = await PetModelFactory.GetUIModel(pet);
			contestType = data.Value;
			
			
			//载入开场动画
			await UIAnim.ShowFade(GameObject, RefreshMubu());

			//开始流程
			StartProcedure().Forget();
		}

		/// <summary>
		/// Passes this panel, the same scope object given to each LoadSprite call, when clearing
		/// assets.
		/// </summary>
		public override void OnClose(object userData, Action closeComplete)
		{
			base.OnClose(userData, closeComplete);
			//释放本界面加载的资源
			CustomHelper.ClearAssetsInPlace(this);
		}

		/// <summary>
		/// 设置Sorting层级关系
		/// </summary>
		private void SetSortingOrder()
		{
			// Layers are offsets from the panel canvas. With a base of 100: R is 101, L is 102, N
			// is 103, the host canvas is 104 and the mid-rest canvas is 105. So the rest dialog
			// draws over the host, and the host draws over the curtain pieces.
			int sortingOrder = m_PetCompetitionProcedurePanelCanvas.sortingOrder;
			m_LSpriteRenderer.sortingOrder = sortingOrder + 2;
			m_RSpriteRenderer.sortingOrder = sortingOrder + 1;
			m_NSpriteRenderer.sortingOrder = sortingOrder + 3;
			m_HostRootCanvas.sortingOrder = sortingOrder + 4;
			m_MidRestCanvas.sortingOrder = sortingOrder + 5;
		}
		
		//载入幕布信息
		private async UniTask RefreshMubu()
		{
			// Runs while ShowFade fades the panel in, so sorting and host reset are done before
			// anything is visible. The icon's start x of -417 is the same off-screen spot
			// HideHostRoot returns it to.
			SetSortingOrder();

			//对话框不可见
			m_HostRootCanvasGroup.alpha = 0;
			//回归人物初始位置
			m_HostIconRectTransform.anchoredPosition = new Vector2(-417, -34);
			//设置主持人文本为空
			m_HostContentTextMeshProUGUI.text = "";
			//设置主持人姓名
			m_HostNameTextMeshProUGUI.text = DatabaseSet.GetDatabase<NameDatabase>().GetRandomFullNameWithGender(EnumGender.Male);

			//载入经纪公司
			advertising =
				DatabaseSet.GetDatabase<PetTrainDataBase>().ContestAdvertisings.GetRandomElement();

			// The first sponsor's icon is loaded here, which is why StartProcedure passes a null
			// icon to HostAnim and HostAnim skips reloading it.
			await advertising.Icon.LoadSprite(m_ZanzhuIconImage, new Vector2(245, 245), ScopeObject: this);
			


		}

		//载入流程
		private async UniTask StartProcedure()
		{
			//载入赞助商描述
			advertisingDesc = advertising.AdvertisingDesc.GetRandomElement();
			//播放片头
			await HostAnim(null, CoreMain.Loc.GS("[PetCompetitionProcedurePanel.ThisProgram]"), advertising.CompanyName,
				advertisingDesc, CoreMain.Loc.GS("[PetCompetitionProcedurePanel.Sponsor]"), ()=>
				{
					//播放完成，开始加载宠物
					LoadPetProcess().Forget();
				});
		}

		//主持人播报赞助商
		private async UniTask HostAnim(AssetReferenceSprite companyIcon, string title, string companyName, string hostContent,
			string backPrefix, Action callback)
		{
			//设置文本
			m_HostContentTextMeshProUGUI.text = "";
			// Title, company name and suffix are set at once. Only the host line is typed out
			// character by character later.
			m_ZanzhuPrefixTextMeshProUGUI.text = title;
			m_CompanyNameTextMeshProUGUI.text = companyName;
			m_ZanzhuBackFixTextMeshProUGUI.text = backPrefix;
			// Shows the tap target again each time HostAnim runs, because the tap listener hides
			// it after one use.
			m_TapContinueButton.gameObject.SetActive(true);
			//载入赞助商图标
			if (companyIcon != null)
			{
				await companyIcon.LoadSprite(m_ZanzhuIconImage, new Vector2(245, 245), ScopeObject: this);
			}

			//显示对话框
			m_HostRootCanvas.gameObject.SetActive(true);
			// The dialog fades in over 0.2 s, then pauses half a second before the panel and host
			// slide in.
			await m_HostRootCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutQuint);
			await UniTask.Delay(TimeSpan.FromSeconds(0.5));
			//移入对话框和人物
			m_HostTalkRectTransform.DOAnchorPosY(212.5f, 0.6f).SetEase(Ease.InOutCubic)
				.ToUniTask(TweenCancelBehaviour.Kill).Forget();
			// The talk panel's slide is not awaited. Both tweens last 0.6 s, so awaiting the
			// icon's slide paces both.
			await m_HostIconRectTransform.DOAnchorPosX(104, 0.6f).SetEase(Ease.InOutCubic);

			//开启点击跳过，逐字打印文字
			var hostSource = new CancellationTokenSource();
			// TapToSkip and the typewriter share hostSource. A tap cancels typing early, and the
			// callback runs only after a tap, from HideHostRoot. So callers that await HostAnim
			// resume once typing ends, while the next stage waits for the player.
			TapToSkip(hostContent, hostSource, callback).Forget();
			await UIComponetHelper.DoTypeWriterEffect(m_HostContentTextMeshProUGUI, hostContent, 0.05f, true, null, hostSource.Token);
			// Typing ended by itself here. Cancelling the shared source records that, and
			// HideHostRoot tests it when deciding whether to pause.
			hostSource.SafeCancel();
		}

		//等待点击继续
		private async UniTask TapToSkip(string hostStr, CancellationTokenSource hostSource, Action callback)
		{
			// Taps in the first half second do nothing, because the listener is attached only
			// after this delay.
			await UniTask.Delay(TimeSpan.FromSeconds(0.5));

			// Separate source for the bobbing arrow, so stopping the arrow does not depend on
			// whether typing is finished.
			var tapAnimSource = new CancellationTokenSource();
			// The listener removes itself and hides the button on the first click, so one tap per
			// host segment triggers HideHostRoot.
			m_TapContinueButton.AddListenerWithAudio(() =>
			{
				//清除点击事件，关闭点击按钮
				m_TapContinueButton.onClick.RemoveAllListeners();
				m_TapContinueButton.gameObject.SetActive(false);
				//关闭箭头动画
				tapAnimSource.SafeCancel();
				//播出全部文本
				m_HostContentTextMeshProUGUI.text = hostStr;
				//移出对话框
				HideHostRoot(hostSource, callback).Forget();
			});

			//点击箭头上下浮动
			while (true)
			{
				// Moves the arrow between y 20 and 40 every half second. The tap listener cancels
				// tapAnimSource, and its token is the only stop signal the loop is given.
				await m_TapRectTransform.DOAnchorPosY(20, 0.5f).ToUniTask(TweenCancelBehaviour.Kill, tapAnimSource.Token);
				await m_TapRectTransform.DOAnchorPosY(40, 0.5f).ToUniTask(TweenCancelBehaviour.Kill, tapAnimSource.Token);
			}
		}

		//移出对话框
		private async UniTask HideHostRoot(CancellationTokenSource hostSource, Action callback)
		{
			//若仍在打印，停止打印并稍作等待
			if (hostSource.CheckRuning())
			{
				// A tap during typing stops it and waits 1.5 s, with the full text already shown
				// by the listener, before the dialog leaves.
				hostSource.SafeCancel();
				await UniTask.Delay(TimeSpan.FromSeconds(1.5));
			}

			m_HostTalkRectTransform.DOAnchorPosY(-212.5f, 0.6f).SetEase(Ease.InOutCubic)
				.ToUniTask(TweenCancelBehaviour.Kill).Forget();
			// Reverses the entry: the talk panel returns to -212.5 and the icon to -417, then the
			// canvas fades out and is disabled.
			await m_HostIconRectTransform.DOAnchorPosX(-417, 0.6f).SetEase(Ease.InOutCubic);
			await m_HostRootCanvasGroup.DOFade(0, 0.5f);
			m_HostRootCanvas.gameObject.SetActive(false);
			// Invoked only after the host canvas is disabled. This call is what moves the contest
			// to its next stage.
			callback?.Invoke();
		}

		//加载宠物
		private async UniTask LoadPetProcess()
		{
			//宠物画面渲染到舞台
			CustomHelper.SetCameraRT(petModel, EnumPetModelCamera.Competition, m_PetRawRawImage);

			// One frame passes between binding the competition camera to the raw image and
			// revealing the stage.
			await UniTask.WaitForEndOfFrame();
			//展示舞台，开幕动画
			m_GameRectTransform.gameObject.SetActive(true);
			// Turning on the curtain Animator starts its default state. GradeProcess and
			// PulishRankProcess later switch states by name.
			m_MubuAnimator.enabled = true;
			await UniTask.Delay(TimeSpan.FromSeconds(1));
			//开始闪烁
			blingSource = new CancellationTokenSource();
			// Both loops share blingSource with the side lights started in PulishRankProcess, so
			// UIEndProcess stops all of them with one cancel.
			BlingLight(m_TopBlingImage.gameObject, 0.5f, blingSource.Token).Forget();
			BlingLight(m_StageBlingImage.gameObject, 0.4f, blingSource.Token).Forget();
			//旋转灯光
			m_RightLightImage.rectTransform.DORotate(Vector3.zero, 1.5f).SetEase(Ease.InCirc)
				.ToUniTask(TweenCancelBehaviour.Kill).Forget();
			// The right light's rotation is not awaited. Both take 1.5 s, so the left one paces
			// the pair before move selection begins.
			await m_LeftLightImage.rectTransform.DORotate(Vector3.zero, 1.5f).SetEase(Ease.InCirc);

			//播放选招动画
			ChooseMove().Forget();

		}

		//准备选招
		private async UniTask ChooseMove()
		{
			//宠物选招文本，全部设置为透明
			m_PlayerInfoTextMeshProUGUI.alpha = 0; 
			// All three lines start transparent so they can fade in one after another below.
			m_ThinkingTextMeshProUGUI.alpha = 0;
			m_LetsWaitTextMeshProUGUI.alpha = 0;

			//选择所选择数字
			myNumber = fixedRandom.Range(1, 10);

			// myNumber is drawn just before this line. The format receives the number, the
			// player's name, a third-person word from the player's gender, and the pet's name.
			string textMeshProContent =
				string.Format(CoreMain.Loc.GS("[PetCompetitionProcedurePanel.StartPetDes]"), myNumber, SelfPlayer.FullName, CustomHelper.GetThirdStr(SelfPlayer.Gender), pet.Name);
			m_PlayerInfoTextMeshProUGUI.text = textMeshProContent;
			m_ThinkingTextMeshProUGUI.text =
				CoreMain.Loc.GS("[PetCompetitionProcedurePanel.ThinkNow]");
			m_LetsWaitTextMeshProUGUI.text = CoreMain.Loc.GS("[PetCompetitionProcedurePanel.LetWait]");

			//播放宠物等待吐槽板出场
			m_WaitBoardImage.SetColorAlpha(0);
			// The board is set transparent, then one frame passes before it is activated, so it is
			// first seen from alpha 0.
			await UniTask.WaitForEndOfFrame();
			m_WaitBoardImage.gameObject.SetActive(true);
			// The board and three lines fade in one after another, 0.5 s each, so about 2 s pass
			// before the move list starts loading.
			await DOTweenModuleUI.DOFade(m_WaitBoardImage, 1, 0.5f);
			await DOTweenModuleUI.DOFade(m_PlayerInfoTextMeshProUGUI, 1, 0.5f);
			await DOTweenModuleUI.DOFade(m_ThinkingTextMeshProUGUI, 1, 0.5f);
			await DOTweenModuleUI.DOFade(m_LetsWaitTextMeshProUGUI, 1, 0.5f);
			// After this pause, move items load one at a time in the order GetAllTrainData
			// returns. The pet's contest animation and the list's entrance follow, and only then
			// does the 15-second countdown start.
			await UniTask.Delay(TimeSpan.FromSeconds(0.5));

			//加载选招条目
			foreach (var item in pet.GetAllTrainData())
			{
				//加载条目
				await LoadChooseItem(item);
			}

			//AI表演动画播放
			petModel.SetPetContestAnimState().Forget();
			//选择动画播出
			await ShowChooseMove();
			
			//播放倒计时
			ChooseMoveCountDown().Forget();

		}

		//加载选招条目
		private async UniTask LoadChooseItem(KeyValuePair<int, PetTrain> item)
		{
			// Each item is a child of the scroll content. OnItemClick later walks these children
			// by index to disable their buttons. The pair's key is the proficiency percent, and
			// its value is the train config.
			Transform root = UnityEngine.Object.Instantiate(petSkillItem, m_PetMoveRootScrollRect.content).transform;

			//获取当前条目训练数据
			PetTrain trainConfig = item.Value;
			// The Skill marker depends only on the move's own compatibility being Same. The tag
			// below compares it with the pet's compatibility instead.
			root.Find("Skill")?.gameObject.SetActive(trainConfig.EnumPetCompatibility == EnumPetCompatibility.Same);
			//载入图标
			await trainConfig.Icon.LoadSprite(root.Find("Icon").GetComponent<Image>(), new Vector2(0, 122), ScopeObject: this);

			//载入兼容性图标
			root.Find("CompatibilitySameTag").GetComponent<Image>().sprite = iconAtlas.GetSprite(
				$"Img_{(pet.GetCompatibility() == trainConfig.EnumPetCompatibility ? "Same":"Diffrent")}Compatibility"
			);
			
			//载入训练名称
			root.Find("Name").GetComponent<TextMeshProUGUI>().text = trainConfig.Name;
			//载入训练星级
			ShowChilds(root.Find("StarsRoot"), trainConfig.StarsLevel);
			//载入训练进度
			int proficiency = item.Key;
			// Proficiency is read as a 0 to 100 percent; for example, 70 gives a fill of 0.7 and
			// the label 70%.
			root.Find("Progress/Value").GetComponent<Image>().fillAmount = proficiency * 0.01f;
			root.Find("Progress/PercentLabel").GetComponent<TextMeshProUGUI>().text = $"{proficiency}%";
			//载入训练表演火焰
			int fireNum = GetFireNum(item.Value);
			// The flame count is a separate random draw from the same grade range CalPetShowScore
			// uses, so it previews the move but can differ from the score actually given.
			ShowChilds(root.Find("SkillFireworksRoot"), fireNum);
			//添加点击事件点击后隐藏UI、手动停止完成倒计时
			root.Find("Bg").GetComponent<Button>().AddListenerWithAudio(() =>
			{
				// The whole pair is captured, so the click hands OnItemClick both the proficiency
				// and the config for this row.
				OnItemClick(item).Forget();
			});
			
			
		}

		/// <summary>
		/// 获取火焰的数量
		/// </summary>
		/// <param name="train"></param>
		/// <returns></returns>
		private int GetFireNum(PetTrain train)
		{
			//获取宠物本次在此项目的训练等级
			int showScore = 0;

			// The grade range is chosen per contest type. An unlisted type logs an error and falls
			// back to the train-contest range.
			switch (contestType)
			{
				case EnumPetContest.PetBeauty:
					showScore = CustomHelper.RandomInRange(train.BeautyContestGrade);
					break;
				case EnumPetContest.PetTrain:
					showScore = CustomHelper.RandomInRange(train.TrainContestGrade);
					break;
				default:
					Debug.LogError("宠物比赛类型枚举拓展");
					showScore = CustomHelper.RandomInRange(train.TrainContestGrade);
					break;
			}


			//每20一个火焰
			int fireNum = (int) Math.Ceiling(showScore / 20.0);
			//火焰数边界值限定
			if (fireNum < 0) fireNum = 0;
			// Each 20 points is one flame, rounded up, then held to 0 through 5. For example, 41
			// gives ceil(2.05) = 3 and 100 gives 5; anything above 100 is capped at 5.
			if (fireNum > 5) fireNum = 5;

			return fireNum;
		}

		/// <summary>
		/// 显示物体子物体
		/// </summary>
		private void ShowChilds(Transform root, int count)
		{
			//赋值可接受范围
			if (count > root.childCount) count = root.childCount;

			// Only switches children on, never off, so any children past count keep their prefab
			// state. A count above childCount is trimmed, and zero or less does nothing.
			for (int i = 0; i < count; i++)
			{
				root.GetChild(i).gameObject.SetActive(true);
			}
		}
		
		private async UniTask OnItemClick(KeyValuePair<int, PetTrain> item)
		{
			// Stops the timeout first, so the dialog in ChooseMoveCountDown cannot appear once a
			// move is chosen.
			m_WaitBoardImage.gameObject.SetActive(false);
			//取消计时
			chooseMoveCountDownSource.SafeCancel();
			//去除点击事件
			for (int i = 0; i < m_PetMoveRootScrollRect.content.childCount; i++)
			{
				// Disables every item's Bg button so a second click during the exit animation
				// cannot start a second performance.
				m_PetMoveRootScrollRect.content.GetChild(i).Find("Bg").GetComponent<Button>().enabled = false;
			}
			//播放隐藏动画
			await HideChoseMove();
			// The performance starts only after the list has slid away.
			Debug.Log("选择了" + item.Value.Name);
			//播放后续流程
			ShowTime(item.Key, item.Value).Forget();
		}

		private async UniTask HideChoseMove()
		{
			// The fade is not awaited. The 0.6 s slide down to -481 paces the exit before the root
			// is deactivated.
			DOTweenModuleUI.DOFade(m_ChooseMoveRootImage, 0f, 0.2f).ToUniTask(TweenCancelBehaviour.Kill).Forget();
			await m_MoveAnimRootRectTransform.DOAnchorPosY(-481, 0.6f).SetEase(Ease.InOutCubic);
			m_ChooseMoveRootImage.gameObject.SetActive(false);
		}

		private async UniTask ShowChooseMove()
		{
			// The list slides up to 427.5 while the backdrop fades only to 0.6 alpha, leaving the
			// stage dimly visible behind it.
			m_ChooseMoveRootImage.SetColorAlpha(0);
			m_ChooseMoveRootImage.gameObject.SetActive(true);
			m_MoveAnimRootRectTransform.DOAnchorPosY(427.5f, 0.6f).SetEase(Ease.InOutCubic)
				.ToUniTask(TweenCancelBehaviour.Kill).Forget();
			await DOTweenModuleUI.DOFade(m_ChooseMoveRootImage, 0.6f, 0.2f);
		}

		private async UniTask ChooseMoveCountDown()
		{
			//进度条开始读条
			chooseMoveCountDownSource = new CancellationTokenSource();
			// The bar and the text count share one token and both last 15 s, so a move click stops
			// them together.
			m_FillValueImage
				.DOFillAmount(1, 15f)
				.SetEase(Ease.Linear)
				.ToUniTask(TweenCancelBehaviour.Kill, chooseMoveCountDownSource.Token).Forget();
			// If OnItemClick cancels the token, the delay inside CountDownText throws and this
			// method ends here, skipping the dialog. Reaching the next line means the full 15 s
			// passed.
			await CountDownText(m_TimeLeftTextMeshProUGUI, 15, chooseMoveCountDownSource.Token);
			Debug.Log("倒计时结束");
			//显示比赛超时弹窗
			await HideChoseMove();
			// Timing out ends the contest without a score or settlement. Closing the dialog only
			// runs UIEndProcess.
			var dialog = DialogFactory
				.Dialog(EnumDialogType.Host, EnumDialogStyle.Center, EnumActivitiesType.EventMsg,
					EnumAnimType.Normal, 3).SetTitle(CoreMain.Loc.GS("[Constant.LocStr.PetCompetition]"))
				.AddText(CoreMain.Loc.GS("[PetCompetitionProcedurePanel.DriveOut]")).AddOption(CoreMain.Loc.GS("[Constant.LocStr.Close]"), () =>
				{
					//回到首页
					UIEndProcess();
				});
				
			dialog.Show(EnumDialogPriorityType.Event, sfxAudio: EnumSfxAudio.Dialog);
		}

		private async UniTask CountDownText(TextMeshProUGUI textMeshProUgui, int time, CancellationToken token,
			bool needBackfix = true)
		{
			// Writes only after each one-second tick, so callers set the starting text themselves.
			// With time 15, the first write is 14 after one second and the last is 0 after
			// fifteen. Cancellation throws out of the delay.
			while (time > 0)
			{
				await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken:token);
				time--;
				textMeshProUgui.text = $"{time}{(needBackfix ? CoreMain.Loc.GS("[PetCompetitionProcedurePanel.Secend]") : "")}";
			}
		}

		/// <summary>
		/// 显示过程
		/// </summary>
		private async UniTask ShowTime(int proficiencyPercent, PetTrain train)
		{
			//按表演成功率播放表演结果
			await petModel.PlayContestResultAnim(train, CustomHelper.SatisfyProbility(GetShowSuccessRate(proficiencyPercent, train)));

			Debug.Log("表演完成");
			//恢复AI状态
			petModel.SetPetContestAnimState().Forget();
			// The score is drawn separately from the flame preview and from the animation's
			// success roll.
			int score = CalPetShowScore(train);
			//开始评分流程
			GradeProcess(score, train).Forget();
		}

		/// <summary>
		/// 表演评分计算
		/// </summary>
		/// <returns></returns>
		private int CalPetShowScore(PetTrain train)
		{

			int score = 0;

			// Base score comes from the grade range matching the contest type. An unknown type
			// logs an error and uses the train-contest range.
			switch (contestType)
			{
				case EnumPetContest.PetTrain:
					score = CustomHelper.RandomInRange(train.TrainContestGrade);
					break;
				case EnumPetContest.PetBeauty:
					score = CustomHelper.RandomInRange(train.BeautyContestGrade);
					break;
				default:
					Debug.LogError("宠物比赛类型枚举拓展");
					score = CustomHelper.RandomInRange(train.TrainContestGrade);
					break;
			}


			// Adjustments then apply in order: a favorability bonus at 80 or more, a health
			// penalty at 30 or less, then a random factor. The clamp to 0..100 comes only after
			// all of them. For example, base 72 plus a bonus of 6 plus a factor of -3 gives 75.
			if (pet.Favorbility.Value >= 80)
			{
				//好感度高，+0~10
				score += fixedRandom.Range(0, 10);
			}

			if (pet.Health.Value <= 30)
			{
				//-10~-3
				score -= fixedRandom.Range(3, 10);
			}

			//因子，-5~+5
			score += fixedRandom.Range(-5, 5);
			score = score.Clamp(0, 100);


			// When CustomHelper.DebugClose is false, every score becomes 50. GetRank likewise
			// returns Champion in that state.
			if (!CustomHelper.DebugClose)
			{
				score = 50;
			}

			Debug.Log($"表演分数{score}");
			return score;
		}

		/// <summary>
		/// 计算表演成功率
		/// </summary>
		/// <returns></returns>
		private int GetShowSuccessRate(int proficiencyPercent, PetTrain train)
		{
			//熟练度为基础冲刺成功率
			int successRate = proficiencyPercent;

			//训练和宠物属性不同时减去25
			if (train.EnumPetCompatibility != pet.GetCompatibility())
				successRate -= 25;

			//修正至少有0.35的成功率
			if (successRate < 35) successRate = 35;

			// Proficiency is the base rate, a compatibility mismatch costs 25, and 35 is the
			// floor. For example, 50 with a mismatch falls to 25 and is raised to 35, while 90
			// with a match stays 90.
			return successRate;
		}

		/// <summary>
		/// 评分飘字流程
		/// </summary>
		private async UniTask GradeProcess(int score, PetTrain train)
		{
			//显示评分的UI
			m_GradeRootRectTransform.gameObject.SetActive(true);

			//计算其他两个评分：降低3~15
			int left = (score - fixedRandom.Range(3, 15)).Clamp(0, 100);
			//提高3~15
			int right = (score + fixedRandom.Range(3, 15)).Clamp(0, 100);
			// Three judge scores are the real score, one lower and one higher. Before clamping,
			// left is below the score and right above it. Shuffling hides which slot holds the
			// real score, which is the middle value the final panel shows.
			List<int> infoList = new List<int>()
			{
				score,
				left,
				right
			};
			//打乱顺序
			infoList.RealRandomList();

			//获取最高分、最低分
			int maxScoreIndex = FindIndex(infoList, infoList.Max());
			int minScoreIndex = FindIndex(infoList, infoList.Min());
			//获取UI缓存
			List<TextMeshProUGUI> contentList = new List<TextMeshProUGUI>()
			{
				m_LeftContentTextMeshProUGUI,
				m_MidContentTextMeshProUGUI,
				m_RightContentTextMeshProUGUI
			};
			List<RectTransform> gradeRootList = new List<RectTransform>()
			{
				m_LeftGradeRectTransform,
				m_MidGradeRectTransform,
				m_RigthGradeRectTransform
			};
			List<Image> noImageList = new List<Image>()
			{
				m_LeftNoImage,
				m_MidNoImage,
				m_RightNoImage
			};
			//清空缓存
			foreach (var text in contentList)
			{
				// Clears the previous round's numbers before the slots rise.
				text.text = "";
			}
			//遍历所有UI，依次开始动画
			for (int i = 0; i < gradeRootList.Count; i++)
			{
				// Slots run left, middle, right one at a time. Each rises for 1 s, and its number
				// is typed in before the next slot starts.
				RectTransform rootRect = gradeRootList[i];
				TextMeshProUGUI textMeshProUgui = contentList[i];
				Image noImage = noImageList[i];
				int content = infoList[i];
				//播放飘出动画
				await rootRect.DOAnchorPosY(
						0f, 1f).SetEase(Ease.InOutCubic);

				await UIComponetHelper.DoTypeWriterEffect(textMeshProUgui, content.ToString(), 0.05f);
			}

			// The label lists the three scores in the shuffled slot order, matching the slots left
			// to right.
			m_GradeLabelTextMeshProUGUI.text =
				string.Format(CoreMain.Loc.GS("[PetCompetitionProcedurePanel.ShowEnd]"), infoList[0], infoList[1], infoList[2]);

			await UniTask.Delay(TimeSpan.FromSeconds(0.5f));
			//显示最高分标记
			noImageList[maxScoreIndex].gameObject.SetActive(true);

			await UniTask.Delay(TimeSpan.FromSeconds(0.5f));
			//显示最低分标记
			noImageList[minScoreIndex].gameObject.SetActive(true);

			await UniTask.Delay(TimeSpan.FromSeconds(1f));

			//收回最高分与最低分
			m_GradeLabelTextMeshProUGUI.text = "";
			// The lowest slot's drop is not awaited, so the lowest and highest leave together.
			gradeRootList[minScoreIndex].DOAnchorPosY(
					-386, 0.5f).SetEase(Ease.InOutCubic)
				.ToUniTask(TweenCancelBehaviour.Kill)
				.Forget();
			await gradeRootList[maxScoreIndex].DOAnchorPosY(
					-386, 0.5f).SetEase(Ease.InOutCubic);
			//收回剩余评分
			for (int i = 0; i < gradeRootList.Count; i++)
			{
				// Skips the two marked slots and drops the first remaining one, then breaks. With
				// three slots and two distinct marked indices, that is exactly the last one.
				if (i == maxScoreIndex || i == minScoreIndex) continue;
				await gradeRootList[i].DOAnchorPosY(
						-386, 0.5f).SetEase(Ease.InOutCubic);
				break;
			}

			//播放最后评分动画
			m_FinalContentTextMeshProUGUI.text = score.ToString();
			// The final panel shows the unshuffled score itself, not an average of the three
			// judges.
			m_FinalGradeRectTransform.gameObject.SetActive(true);
			await m_FinalGradeRectTransform.DOAnchorPosY(
					160f, 1f).SetEase(Ease.InOutCubic);
			
			// Same format arguments as the opening board, with the score added at the end.
			await UIComponetHelper.DoTypeWriterEffect(m_GradeLabelTextMeshProUGUI, string.Format(CoreMain.Loc.GS("[PetCompetitionProcedurePanel.SetScore]"), myNumber, SelfPlayer.FullName, CustomHelper.GetThirdStr(SelfPlayer.Gender), pet.Name, score), 0.05f);

			await UniTask.Delay(TimeSpan.FromSeconds(1f));
			//关闭幕布以及描述流程UI
			Debug.Log("关窗帘");
			// Plays the closing-curtain state and gives it 2 s before hiding the pet image. The
			// competition camera is recycled here, and PrepareRankData requests it again when the
			// player places.
			m_MubuAnimator.Play("Curtain2_FX");
			await UniTask.Delay(TimeSpan.FromSeconds(2));
			m_PetRawRawImage.gameObject.SetActive(false);
			petModel.RecycleCamera(EnumPetModelCamera.Competition);
			m_GradeRootRectTransform.gameObject.SetActive(false);
			
			//玩家选择中途休息
			await MidRestProcess();

			// Returns once the sponsor line finishes typing. The ranking stage starts from the
			// callback only after the player taps to dismiss the host.
			await AdvertisingBeforeRank(() =>
			{
				//播放发布排名流程
				PulishRankProcess(score, train).Forget();
			});
			
			
			

		}

		

		private int FindIndex(List<int> list, int target)
		{
			// Returns the first index holding target, or 0 if it is absent. For example, [70, 85,
			// 70] with target 70 gives 0.
			if (!list.Contains(target)) return 0;

			int index = 0;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] == target)
				{
					index = i;
					break;
				}
			}

			return index;
		}

		

		//播放比赛之间与演出选手的间歇
		async UniTask MidRestProcess()
		{
			//初始化对话内在屏幕右侧
			m_DialogRootImage.rectTransform.anchoredPosition = new Vector2(1465, 0);
			// The dialog was just placed at x 1465. It slides to x 0, and after the confirm click
			// it drops to y -1520. The next call resets both coordinates.
			m_MidRestImage.SetColorAlpha(0);
			m_MidRestImage.gameObject.SetActive(true);
			// The stage waits on OnClickAsync, so the contest cannot go on until the confirm
			// button is pressed.
			await DOTweenModuleUI.DOFade(m_MidRestImage, 0.6f, 0.2f);
			
			//对话内容移入屏幕中心
			await m_DialogRootImage.rectTransform.DOAnchorPosX(
					 0,
					0.5f).SetEase(Ease.InOutCubic);
			//等待确认点击
			await m_ConfirmRestButton.OnClickAsync();
			//消失动画
			await DOTweenModuleUI.DOFade(m_MidRestImage, 0, 0.2f);
			await m_DialogRootImage.rectTransform.DOAnchorPosY(
				 -1520,
				0.5f).SetEase(Ease.InOutCubic);
			// The overlay is deactivated only after the dialog has left, so its exit stays
			// visible.
			m_MidRestImage.gameObject.SetActive(false);
		}

		//播放赞助商公告，选择合适赞助商
		private async UniTask AdvertisingBeforeRank(Action callback)
		{
			//寻找下个赞助商
			var nextAdvertising = DatabaseSet.GetDatabase<PetTrainDataBase>().ContestAdvertisings
				.GetRandomElement();
			//判定重合
			string hostContent = "";
			// Reference comparison with the opening sponsor. Only when they match does the line
			// need to differ from advertisingDesc.
			if (nextAdvertising == advertising)
			{
				//处于比赛次数问题，随机一条公告
				if (nextAdvertising.AdvertisingDesc.Count < 2)
				{
					// With fewer than two lines there is nothing else to choose, so the intro line
					// is reused.
					hostContent = advertisingDesc;
					
				}
				else
				{
					do
					{
						// Redraws until the line differs from the intro line. For example, with
						// lines A and B after A was used, it ends on B.
						hostContent = nextAdvertising.AdvertisingDesc.GetRandomElement(null, true);
					} while (hostContent == advertisingDesc);
				}
				
			}
			else
			{
				// A different sponsor may use any of its lines, since nothing it says has been
				// heard yet.
				hostContent = nextAdvertising.AdvertisingDesc.GetRandomElement();
			}


			//播放赞助商公告
			await HostAnim(nextAdvertising.Icon, CoreMain.Loc.GS("[PetCompetitionProcedurePanel.Acknowledge]"), nextAdvertising.CompanyName,
				hostContent,CoreMain.Loc.GS("[PetCompetitionProcedurePanel.ForMatch]"), callback);
		}

		//发布排名前流程
		private async UniTask PulishRankProcess(int score, PetTrain train)
		{
			//开幕布
			Debug.Log("开窗帘");
			// Reopens the curtain for the ranking reveal and waits 1 s before the lights blink.
			m_MubuAnimator.Play("Curtain1_FX");

			await UniTask.Delay(TimeSpan.FromSeconds(1));

			//开始闪烁
			BlingLight(m_RightLightImage.gameObject, 0.25f, blingSource.Token).Forget();
			// The side lights reuse blingSource from LoadPetProcess, so they stop with the stage
			// lights when UIEndProcess cancels it.
			BlingLight(m_LeftLightImage.gameObject, 0.3f, blingSource.Token).Forget();
			
			
			
			
			
			//生成所有排名数据
			EnumGameMedal rank =  GetRank(score);


			// Models for the other contestants load inside this call, and their cameras must be
			// ready before the first card reads one.
			await PrepareRankData(score, rank, train);

			// Starting at alpha 0 makes ShowRankUI's full-alpha test fail for the first card, so
			// it fades in without a fade-out first.
			m_PublishRankCanvasGroup.alpha = 0;
			m_PublishRankRectTransform.gameObject.SetActive(true);

			
			
			// Both fields are reset before the reveal loop, since the buttons in ShowRankUI set
			// them.
			isSkipRankProcess = false;

			extraMoodValue = 0;

			//播放流程
			rankProcessSource = new CancellationTokenSource();
			// Cards are shown in sorted order. Before each card the loop checks rankProcessSource
			// and stops once skip has cancelled it.
			foreach (var rankData in allRankData)
			{
				//判定是否需要停止
				if (!rankProcessSource.CheckRuning())
					break;
				await ShowRankUI(rankData);
			}

			
			
			// Settlement uses the rolled rank, not the card order, to decide rewards.
			SettlementProcess(rank).Forget();
			
			
		}
		
		private EnumGameMedal GetRank(int score)
		{
			EnumGameMedal rank;
			
			// When CustomHelper.DebugClose is false, the rank is always Champion.
			if (!CustomHelper.DebugClose)
			{
				rank = EnumGameMedal.Champion;
			}
			else
			{
				// Only 99 or more gives Champion. From 90 to 98, a 10 roll gives Silver, and only
				// when it fails does a 55 roll give Copper, else none. From 65 to 89, one 45 roll
				// gives Copper. Below 65 there is no medal, and Silver is reachable only from 90
				// to 98.
				if (score >= 99)
				{
					rank = EnumGameMedal.Champion;
				}
				else if (score >= 90)
				{
					if (CustomHelper.SatisfyProbility(10))
						rank = EnumGameMedal.Silver;
					else if (CustomHelper.SatisfyProbility(55))
						rank = EnumGameMedal.Copper;
					else
						rank = EnumGameMedal.None;
				}
				else if (score >= 65)
				{
					if (CustomHelper.SatisfyProbility(45))
						rank = EnumGameMedal.Copper;
					else
						rank = EnumGameMedal.None;
				}
				else
				{
					rank = EnumGameMedal.None;
				}
			}

			return rank;
		}

		private async UniTask PrepareRankData(int score, EnumGameMedal rank, PetTrain train)
		{
			// Rebuilt from scratch, so each reveal holds only this contest's entries.
			allRankData = new List<PetCompetitionRankData>();
			
			
			//生成所有数据、载入模型，根据摄像机位置获取到其他人的分数
			//可获得奖牌的类型
			List<EnumGameMedal> allMedal = new List<EnumGameMedal>()
			{
				EnumGameMedal.Copper,
				EnumGameMedal.Silver,
				EnumGameMedal.Champion
			};
			//所有人摆位
			List<Vector3> allPosition = new List<Vector3>()
			{
				new Vector3(20, 0, 300),
				new Vector3(40, 0, 300),
				new Vector3(60, 0, 300),
			};
			//生成其他人分数，尽可能保证获得不同奖牌
			List<int> allScore = new List<int>();

			// With a medal there are two opponents plus the player. Without one there are three
			// opponents and the player has no card. Either way, for the ranks GetRank returns,
			// allRankData ends with three entries.
			bool hadRank = rank != EnumGameMedal.None;

			if (hadRank)
			{
				
				// Opponent scores are set relative to the player's score to match the rolled
				// medal. Copper puts both above, Silver puts one below and one above, and Champion
				// puts both below.
				switch (rank)
				{
					case EnumGameMedal.Copper:
						allScore.Add((score + fixedRandom.Range(5, 20)).Clamp(0, 100));
						allScore.Add((score + fixedRandom.Range(10, 30)).Clamp(0, 100));
						break;
					case EnumGameMedal.Silver:
						allScore.Add(score - (fixedRandom.Range(5,10)).Clamp(0, 100));
						allScore.Add((score + fixedRandom.Range(15, 30)).Clamp(0, 100));
						break;
					case EnumGameMedal.Champion:
						allScore.Add(score - (fixedRandom.Range(2,15)).Clamp(0, 100));
						allScore.Add(score - (fixedRandom.Range(2,15)).Clamp(0, 100));
						break;
				}
			}
			else
			{
				// Without a medal, all three opponents are placed above the player's score.
				allScore.Add((score + fixedRandom.Range(6, 30)).Clamp(0, 100));
				allScore.Add((score + fixedRandom.Range(6, 30)).Clamp(0, 100));
				allScore.Add((score + fixedRandom.Range(6, 30)).Clamp(0, 100));
			}


			// Opponent count, which sizes the number list, the load tasks and the spawn positions
			// used.
			int toGiveListLength = allScore.Count;
			List<int> toGiveNumbers = new List<int>();
			
			//如果没有名次，将玩家编号放入集合中
			if (!hadRank)
				toGiveNumbers.Add(myNumber);
			
			//生成效应个数的独一无二编号
			for (int i = 0; i < toGiveListLength;)
			{
				//在1~10的范围内获得编号 
				int number = fixedRandom.Range(1, 10, true);
				//判断生成的随机数是否已经存在集合当中 
				if (hadRank ? number == myNumber : toGiveNumbers.Contains(number))
				{
					// A rejected draw does not advance i, so the loop keeps drawing until enough
					// numbers are accepted. With a medal, a draw is rejected only when it equals
					// myNumber. Without one, myNumber is added to the list first, so Contains
					// rejects it along with numbers already given.
					continue;
				}

				//若不存在，则添加到集合中，并且计数
				toGiveNumbers.Add(number);
				i++;
			}
			//玩家编号仅用于去重，不分配给其他选手
			if (!hadRank)
				toGiveNumbers.Remove(myNumber);
			
			//生成所有数据
			var allLoadTask = new UniTask[toGiveListLength];
			for (int i = 0; i < toGiveListLength; i++)
			{
				// Each opponent gets the score, number and move name at the same index. Its model
				// loads at position i with the player's pet species, and all loads run together.
				PetCompetitionRankData petCompetitionRank =
					new PetCompetitionRankData(allScore[i], toGiveNumbers[i], GetTrainName());
				allRankData.Add(petCompetitionRank);
				allLoadTask[i] = petCompetitionRank.LoadResources(allPosition[i], pet.PetSpecies);
			}
			
			//等待加载完成，摄像机也有效果了
			await UniTask.WhenAll(allLoadTask);
		
			//如果之前没有将玩家数据加入，现在加入，这里做个模拟
			PetCompetitionRankData myRank = null;
			if (hadRank)
			{
				//从池子删除当前类型
				allMedal.Remove(rank);
				// The player's own entry is built here rather than loaded, and it uses the pet's
				// competition camera for its card image.
				myRank = new PetCompetitionRankData();
				myRank.Number = myNumber;
				myRank.FullName = SelfPlayer.FullName;
				myRank.PetName = pet.Name;
				// The name is the pet name and breed name followed by the localized age in
				// parentheses.
				myRank.FullRankName =
					pet.Name + " " + pet.GetBreedData().Name + " (" + string.Format(CoreMain.Loc.GS("[Property.AgeFormat]"),pet.Age.Value) + ")";
				myRank.MoveName = train.Name;
				myRank.Score = score;
				myRank.Cam = petModel.GetCamera(EnumPetModelCamera.Competition);

				//添加玩家信息
				allRankData.Add(myRank);
				
				
			}
			//为玩家排名
			allRankData.Sort();
			
			//按排名顺序为前三名赋予奖牌
			for (int i = 0; i < 3; i++)
			{
				// After sorting, indices 0 to 2 receive the medal values 1 to 3 by position.
				allRankData[i].Medal = (EnumGameMedal)(i+1);
			}
			
		}


		
		/// <summary>
		/// 获取一个合适的动作名称
		/// </summary>
		private string GetTrainName()
		{
			PetTrainDataBase database = DatabaseSet.GetDatabase<PetTrainDataBase>();
			List<PetTrain> same = database.Tables.FindAll(o => o.EnumPetCompatibility == EnumPetCompatibility.Same);
			List<PetTrain> diff = database.Tables.FindAll(o => o.EnumPetCompatibility == EnumPetCompatibility.Diffrent);

			// A 60 roll picks 3 stars, else 2. Beauty contests draw from Same-compatibility moves
			// and other types from Diffrent ones. The result is only a display name for an
			// opponent card.
			int starLv = CustomHelper.SatisfyProbility(60) ? 3 : 2;
			if (contestType == EnumPetContest.PetBeauty)
			{
				var sensen = same.FindAll(o => o.StarsLevel == starLv);
				return sensen.GetRandomElement().Name;
			}
			else
			{
				var diffren = diff.FindAll(o => o.StarsLevel == starLv);
				return diffren.GetRandomElement().Name;
			}
		}

		//展示排名UI
		async UniTask ShowRankUI(PetCompetitionRankData rankData)
		{
			// The player's card uses a taller image, 1391 against 982.5.
			m_RankRawRawImage.rectTransform.sizeDelta = new Vector2(1046.5f, rankData.IsSelf ? 1391f : 982.5f);
			//淡入UI
			if ((int) m_PublishRankCanvasGroup.alpha == 1)
			{
				// Full alpha means the previous card is still shown. Its buttons are locked and it
				// fades out before new data is filled in. The int cast counts only exactly 1 as
				// shown.
				m_PinkButton.interactable = false;
				m_GreenButton.interactable = false;
				await FadeRankUI(false);
			}

			
			//填充数据
			//重置倒计时
			m_RankFillImage.fillAmount = 1;
			// CountDownText writes only after its first tick, so the label is set to 10
			// beforehand.
			m_RankCountLabelTextMeshProUGUI.text = "10";
			//加载模型贴图
			var camera = rankData.Cam;
			// The card shows this entry's camera output, cropped by uvRect to the camera's
			// viewport rectangle.
			m_RankRawRawImage.texture = camera.targetTexture;
			//载入显示位置
			m_RankRawRawImage.uvRect = new Rect(camera.rect.x, camera.rect.y, camera.rect.width - 0.001f,
				camera.rect.height - 0.001f);

			// A medal outside the three listed gives empty strings for both the name and the
			// color.
			var (medal, medalColor) = GetMedalLabelFormat(rankData.Medal);
			
			// The pronoun is a 50 roll per card, not taken from any entry's data.
			m_RankLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[PetCompetitionProcedurePanel.RewardDes]"), medalColor, medal, rankData.Number, rankData.FullName, CustomHelper.SatisfyProbility(50) ? CoreMain.Loc.GS("[InfoUIGroupLogic.him]") : CoreMain.Loc.GS("[InfoUIGroupLogic.her]") , rankData.PetName, rankData.Score);
			m_RankContentTextMeshProUGUI.text = $"{rankData.Score}分";
			// The sprite name is built from the medal enum's name, so the atlas needs one sprite
			// per value shown.
			m_RankMedalImage.sprite = iconAtlas.GetSprite($"Img_PetCompetitionMedal_{rankData.Medal}");
			m_PinkLabelTextMeshProUGUI.text = rankData.IsSelf ? CoreMain.Loc.GS("[PetCompetitionProcedurePanel.Celebrate]") : CoreMain.Loc.GS("[PetCompetitionProcedurePanel.Applause]");
			await FadeRankUI(true);

			m_GreenButton.interactable = true;
			// The previous card's skip listener is removed before this card's is added, so a
			// click runs it once.
			m_GreenButton.onClick.RemoveAllListeners();
			m_GreenButton.AddListenerWithAudio(() =>
			{
				// Skip ends the whole reveal. It cancels the card loop and the countdown, then
				// opens the ranking list. The list's close callback releases non-player resources
				// and sets rankUIWindowClosed, which SettlementProcess waits on.
				isSkipRankProcess = true;
				rankUIWindowClosed = false;
				//立即停止打印
				rankProcessSource.SafeCancel();
				rankCountDownSource.SafeCancel();
				
				CustomTipFactory.Show<LifePetContestRank>(allRankData,
					 () =>
					{
						//关闭所有非自己的宠物资源
						foreach (var data in allRankData)
						{
							if (!data.IsSelf)
							{
								data.ReleaseResource();
							}
						}

						rankUIWindowClosed = true;
					});
			});

			m_PinkButton.interactable = true;
			m_PinkButton.onClick.RemoveAllListeners();
			// Applaud or celebrate cancels only the countdown and locks both buttons. The wait
			// below then reports cancellation, and the matching effect plays.
			m_PinkButton.AddListenerWithAudio(() =>
			{
				//播放动画
				m_PinkButton.interactable = false;
				m_GreenButton.interactable = false;
				rankCountDownSource.SafeCancel();
				m_RankCountdownImage.gameObject.SetActive(false);
			});
			
			//开始计时
			rankCountDownSource = new CancellationTokenSource();
			m_RankCountdownImage.gameObject.SetActive(true);
			//动画读条
			m_RankFillImage.DOFillAmount(0, 10)
				.SetEase(Ease.Linear)
				.ToUniTask(TweenCancelBehaviour.Kill, rankCountDownSource.Token).Forget();
			//文字读条
			bool isContinue =  await CountDownText(m_RankCountLabelTextMeshProUGUI, 10, rankCountDownSource.Token, false).SuppressCancellationThrow();
			//判定是否手动点击了跳过
			if (!rankProcessSource.CheckRuning())
			{
				// A cancelled rankProcessSource means skip was pressed, so the card ends without
				// applause.
				return;
			}
			// SuppressCancellationThrow returns true when the countdown was cancelled. After the
			// skip check above, that can only be the pink button. A full ten-second run returns
			// false and moves to the next card.
			if (isContinue)
			{
				Debug.Log("点击了按钮");
				//判定是自身还是他人
				if (rankData.IsSelf)
				{
					// Celebrating the player's own card adds 5 mood at settlement. With no medal
					// the player has no card, so the bonus stays 0.
					extraMoodValue = 5;
					App.Make<AudioManager>().Play(EnumSfxAudio.Congradulate);
					m_CongradulateRectTransform.gameObject.SetActive(true);
					// Waits on rankProcessSource, so skip can also cut the two-second effect
					// short.
					await UniTask.Delay(TimeSpan.FromSeconds(2), cancellationToken: rankProcessSource.Token);
					m_CongradulateRectTransform.gameObject.SetActive(false);
				}
				else
				{
					App.Make<AudioManager>().Play(EnumSfxAudio.Congradulate);
					m_PetApplauseRectTransform.gameObject.SetActive(true);
					await UniTask.Delay(TimeSpan.FromSeconds(2), cancellationToken: rankProcessSource.Token);
					m_PetApplauseRectTransform.gameObject.SetActive(false);
				}
			}
			else
			{
				Debug.Log("倒计时时间到，自动向下走逻辑");
			}
		}

		private async UniTask FadeRankUI(bool show)
		{
			// The group is enabled only for the length of a fade. The alpha it ends on stays
			// stored for ShowRankUI's full-alpha test.
			m_PublishRankCanvasGroup.enabled = true;
			if (show)
			{
				// On show, the card image fades in first and the labels and buttons follow. On
				// hide, only the outer group fades.
				m_OtherRankUIRootCanvasGroup.alpha = 0;
				m_OtherRankUIRootCanvasGroup.enabled = true;
				
				//展示时，全淡入
				await m_PublishRankCanvasGroup.DOFade(1, 0.5f)
					.ToUniTask(TweenCancelBehaviour.Kill, rankProcessSource.Token);
				await m_OtherRankUIRootCanvasGroup.DOFade(1, 0.5f).ToUniTask(TweenCancelBehaviour.Kill, rankProcessSource.Token);
			}
			else
			{
				//只淡出卡片
				await m_PublishRankCanvasGroup.DOFade(0, 0.5f)
					.ToUniTask(TweenCancelBehaviour.Kill, rankProcessSource.Token);
			}

			m_PublishRankCanvasGroup.enabled = false;
		}
		
		
		//播放结算流程
		private async UniTask SettlementProcess(EnumGameMedal rank)
		{
			//回到演出主页面
			//回到首页
			UIEndProcess();
			// UIEndProcess has already switched panels. If the player skipped, settlement holds
			// here until the ranking window's close callback sets rankUIWindowClosed.
			if (isSkipRankProcess)
			{
				//等待UI关闭
				await UniTask.WaitUntil(() => rankUIWindowClosed);
			}

			//销毁所有非真是宠物以及摄像机得资源
			foreach (var data in allRankData)
			{
				//真实宠物不销毁，只有临时生成得宠物销毁
				if (!data.IsSelf)
				{
					// Only generated opponent models are destroyed. The player's pet model is
					// kept.
					GameObject.Destroy(data.Model);
				}
			}

			//删除特有摄像机
			if (allRankData.Find(o => o.IsSelf) != null)
			{
				// The player appears in the list only with a medal, so only then is the
				// competition camera recycled here.
				petModel.RecycleCamera(EnumPetModelCamera.Competition);
			}
			
			//回归宠物逻辑
			petModel.SimulateAIAnim().Forget();
			
			// This one text becomes both the dialog body and the history record.
			string resultDesc = "";
			//根据排名结算奖励
			if (rank != EnumGameMedal.None)
			{
				//检查成就
				App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.PetFreestyle, rank);
				// Checks the achievement, then awards the medal with the mood bonus from the
				// reveal. The returned reward is shown through MoneyFormat.
				Debug.Log($"额外心情加成=>{extraMoodValue}");
				//根据排名获取宠物心情修改值
				var reward = pet.PetGetMedal(rank, extraMoodValue);

				//获取表演描述
				string rankLabel = "";
				// Medal labels use the same localized keys as GetMedalLabelFormat.
				switch (rank)
				{
					case EnumGameMedal.Copper:
						rankLabel = CoreMain.Loc.GS("[PetCompetitionProcedurePanel.Third]");
						break;
					case EnumGameMedal.Silver:
						rankLabel = CoreMain.Loc.GS("[PetCompetitionProcedurePanel.Second]");
						break;
					case EnumGameMedal.Champion:
						rankLabel = CoreMain.Loc.GS("[PetCompetitionProcedurePanel.Champion]");
						break;
				}
				resultDesc = string.Format(CoreMain.Loc.GS("[PetCompetitionProcedurePanel.Reward]"), rankLabel, reward.MoneyFormat());

				// Raises the photo event with a key built from the pet's full name and the rank.
				App.Make<IEventDispatcher>().Raise(PhotoHelper.TakeDeathReviewPhotoEvent,
					new ReviewUserData(EnumDeathReviewPoint.PetCompetitionReward,
						$"{pet.GetFullName()}_{rank}", pet.BreedId));
					
			}
			else
			{
				// Without a medal, no achievement, reward or photo event happens, only this text.
				resultDesc = CoreMain.Loc.GS("[PetCompetitionProcedurePanel.NoReward]");
			}

			//设置对话框内容
			var resultDialog = DialogFactory.Dialog(EnumDialogType.System, EnumDialogStyle.Center,
				EnumActivitiesType.EventMsg, EnumAnimType.Normal, 0).SetTitle(CoreMain.Loc.GS("[Constant.LocStr.PetCompetition]"))
				.AddText(resultDesc);
				

			// The dialog is shown before the history entry is added, and both use resultDesc.
			resultDialog.Show(EnumDialogPriorityType.Event, sfxAudio: EnumSfxAudio.Dialog);

			//记录历史记录
			CurrentLife.HistoryRecordAdd(resultDesc);
		}


		/// <summary>
		/// Called from the timeout dialog and from SettlementProcess. It stops the blinking, closes
		/// all forms, opens TopInfoPanel and then MainCanvasPanel. This panel is released one frame
		/// after the main panel opens.
		/// </summary>
		private void UIEndProcess()
		{
			//停止闪烁特效
			blingSource.SafeCancel();
			UI.CloseAll();
			UI.Open<TopInfoPanel>(OpenMode.Cover, arg: null
				,callback: infoPanel =>
				{
					UI.Open<MainCanvasPanel>(OpenMode.TopSwitch, callback: async (panel) =>
					{
						//删除自身
						await UniTask.DelayFrame(1);
						// Waits one frame inside the open callback before releasing this panel.
						UI.Release<PetCompetitionProcedurePanel>(null);
					});
				});
		}

		private async UniTask CloseMubu()
		{
			// Waits 3 s, then deactivates the whole curtain object rather than playing a curtain
			// state.
			await UniTask.Delay(TimeSpan.FromSeconds(3));
			//关闭帷幕
			m_MubuAnimator.gameObject.SetActive(false);
		}

		/// <summary>
		/// 闪烁子物体
		/// </summary>
		/// <returns></returns>
		private async UniTask BlingLight(GameObject target, float interval, CancellationToken token)
		{
			
			// Toggles the target on and off every interval; 0.5 gives a one-second cycle.
			// Cancellation throws out of the delay, so the object keeps whichever state it had
			// when cancelled.
			while (!token.IsCancellationRequested)
			{
				target.SetActive(true);
				await UniTask.Delay(TimeSpan.FromSeconds(interval), cancellationToken : token);
				target.SetActive(false);
				await UniTask.Delay(TimeSpan.FromSeconds(interval), cancellationToken : token);
			}
		}
		

		/// <summary>
		/// 获取奖牌对应文本格式
		/// </summary>
		private (string medal, string medalColor) GetMedalLabelFormat(EnumGameMedal medal)
		{
			// The second value is a six-digit hex string inserted into the RewardDes format with
			// the medal name.
			switch (medal)
			{
				case EnumGameMedal.Copper:
					return (CoreMain.Loc.GS("[PetCompetitionProcedurePanel.Third]"), "FFEBD6");
				case EnumGameMedal.Silver:
					return (CoreMain.Loc.GS("[PetCompetitionProcedurePanel.Second]"), "F2F2F2");
				case EnumGameMedal.Champion:
					return (CoreMain.Loc.GS("[PetCompetitionProcedurePanel.Champion]"), "FFD649");
			}

			return ("", "");
		}

		public override void InstallField()
		{
			base.InstallField();
			// Fields are bound by hierarchy path, so each path must match the prefab's object
			// names exactly, RigthGrade included. A missing object throws when GetComponent is
			// called on the null Find result.
			m_PetCompetitionProcedurePanelCanvas = Transform.GetComponent<Canvas>();
			m_MubuAnimator = Transform.Find("Mubu").GetComponent<Animator>();
			m_LSpriteRenderer = Transform.Find("Mubu/icon_Curtain/L").GetComponent<SpriteRenderer>();
			m_NSpriteRenderer = Transform.Find("Mubu/icon_Curtain/N").GetComponent<SpriteRenderer>();
			m_RSpriteRenderer = Transform.Find("Mubu/icon_Curtain/R").GetComponent<SpriteRenderer>();
			m_HostRootCanvas = Transform.Find("HostRoot").GetComponent<Canvas>();
			// HostRoot carries both the Canvas used for sorting and the CanvasGroup used for
			// fading.
			m_HostRootCanvasGroup = Transform.Find("HostRoot").GetComponent<CanvasGroup>();
			m_HostTalkRectTransform = Transform.Find("HostRoot/HostTalk").GetComponent<RectTransform>();
			m_HostNameTextMeshProUGUI = Transform.Find("HostRoot/HostTalk/HostName").GetComponent<TextMeshProUGUI>();
			m_TapRectTransform = Transform.Find("HostRoot/HostTalk/Tap").GetComponent<RectTransform>();
			m_HostContentTextMeshProUGUI = Transform.Find("HostRoot/HostTalk/HostContent").GetComponent<TextMeshProUGUI>();
			m_HostIconRectTransform = Transform.Find("HostRoot/HostIcon").GetComponent<RectTransform>();
			m_ZanzhuPrefixTextMeshProUGUI = Transform.Find("HostRoot/Zanzhu/Title/ZanzhuPrefix").GetComponent<TextMeshProUGUI>();
			m_ZanzhuIconImage = Transform.Find("HostRoot/Zanzhu/ZanzhuIcon").GetComponent<Image>();
			m_CompanyNameTextMeshProUGUI = Transform.Find("HostRoot/Zanzhu/CompanyName").GetComponent<TextMeshProUGUI>();
			m_ZanzhuBackFixTextMeshProUGUI = Transform.Find("HostRoot/Zanzhu/ZanzhuBackFix").GetComponent<TextMeshProUGUI>();
			m_TapContinueButton = Transform.Find("TapContinue").GetComponent<Button>();
			m_GameRectTransform = Transform.Find("Game").GetComponent<RectTransform>();
			m_RightLightImage = Transform.Find("Game/RightLight").GetComponent<Image>();
			m_LeftLightImage = Transform.Find("Game/LeftLight").GetComponent<Image>();
			m_PetRawRawImage = Transform.Find("Game/PetRaw").GetComponent<RawImage>();
			m_TopBlingImage = Transform.Find("Game/TopBling").GetComponent<Image>();
			m_StageBlingImage = Transform.Find("Game/StageBling").GetComponent<Image>();
			m_WaitBoardImage = Transform.Find("Game/WaitBoard").GetComponent<Image>();
			m_PlayerInfoTextMeshProUGUI = Transform.Find("Game/WaitBoard/PlayerInfo").GetComponent<TextMeshProUGUI>();
			m_ThinkingTextMeshProUGUI = Transform.Find("Game/WaitBoard/Thinking").GetComponent<TextMeshProUGUI>();
			m_LetsWaitTextMeshProUGUI = Transform.Find("Game/WaitBoard/LetsWait").GetComponent<TextMeshProUGUI>();
			m_ChooseMoveRootImage = Transform.Find("Game/ChooseMoveRoot").GetComponent<Image>();
			m_MoveAnimRootRectTransform = Transform.Find("Game/ChooseMoveRoot/MoveAnimRoot").GetComponent<RectTransform>();
			m_PetMoveRootScrollRect = Transform.Find("Game/ChooseMoveRoot/MoveAnimRoot/PetMoveRoot").GetComponent<ScrollRect>();
			m_FillValueImage = Transform.Find("Game/ChooseMoveRoot/MoveAnimRoot/CountDown/FillValue").GetComponent<Image>();
			m_TimeLeftTextMeshProUGUI = Transform.Find("Game/ChooseMoveRoot/MoveAnimRoot/CountDown/TimeLeft").GetComponent<TextMeshProUGUI>();
			m_GradeRootRectTransform = Transform.Find("Game/GradeRoot").GetComponent<RectTransform>();
			m_GradeBoardImage = Transform.Find("Game/GradeRoot/GradeBoard").GetComponent<Image>();
			m_GradeLabelTextMeshProUGUI = Transform.Find("Game/GradeRoot/GradeBoard/GradeLabel").GetComponent<TextMeshProUGUI>();
			m_LeftGradeRectTransform = Transform.Find("Game/GradeRoot/LeftGrade").GetComponent<RectTransform>();
			m_LeftContentTextMeshProUGUI = Transform.Find("Game/GradeRoot/LeftGrade/LeftContent").GetComponent<TextMeshProUGUI>();
			m_LeftNoImage = Transform.Find("Game/GradeRoot/LeftGrade/LeftNo").GetComponent<Image>();
			m_MidGradeRectTransform = Transform.Find("Game/GradeRoot/MidGrade").GetComponent<RectTransform>();
			m_MidContentTextMeshProUGUI = Transform.Find("Game/GradeRoot/MidGrade/MidContent").GetComponent<TextMeshProUGUI>();
			m_MidNoImage = Transform.Find("Game/GradeRoot/MidGrade/MidNo").GetComponent<Image>();
			m_RigthGradeRectTransform = Transform.Find("Game/GradeRoot/RigthGrade").GetComponent<RectTransform>();
			m_RightContentTextMeshProUGUI = Transform.Find("Game/GradeRoot/RigthGrade/RightContent").GetComponent<TextMeshProUGUI>();
			m_RightNoImage = Transform.Find("Game/GradeRoot/RigthGrade/RightNo").GetComponent<Image>();
			m_FinalGradeRectTransform = Transform.Find("Game/GradeRoot/FinalGrade").GetComponent<RectTransform>();
			m_FinalContentTextMeshProUGUI = Transform.Find("Game/GradeRoot/FinalGrade/FinalContent").GetComponent<TextMeshProUGUI>();
			m_MidRestImage = Transform.Find("MidRest").GetComponent<Image>();
			m_MidRestCanvas = Transform.Find("MidRest").GetComponent<Canvas>();
			m_DialogRootImage = Transform.Find("MidRest/DialogRoot").GetComponent<Image>();
			m_MidRestLabelTextMeshProUGUI = Transform.Find("MidRest/DialogRoot/MidRestLabel").GetComponent<TextMeshProUGUI>();
			m_ConfirmRestButton = Transform.Find("MidRest/DialogRoot/ConfirmRest").GetComponent<Button>();
			m_PublishRankRectTransform = Transform.Find("PublishRank").GetComponent<RectTransform>();
			m_PublishRankCanvasGroup = Transform.Find("PublishRank").GetComponent<CanvasGroup>();
			m_RankRawRawImage = Transform.Find("PublishRank/RankRaw").GetComponent<RawImage>();
			m_OtherRankUIRootCanvasGroup = Transform.Find("PublishRank/OtherRankUIRoot").GetComponent<CanvasGroup>();
			m_RankLabelTextMeshProUGUI = Transform.Find("PublishRank/OtherRankUIRoot/RankBoard/RankLabel").GetComponent<TextMeshProUGUI>();
			m_RankContentTextMeshProUGUI = Transform.Find("PublishRank/OtherRankUIRoot/RankGrade/RankContent").GetComponent<TextMeshProUGUI>();
			m_RankMedalImage = Transform.Find("PublishRank/OtherRankUIRoot/RankGrade/RankMedal").GetComponent<Image>();
			m_GreenButton = Transform.Find("PublishRank/OtherRankUIRoot/Green").GetComponent<Button>();
			m_GreenLabelTextMeshProUGUI = Transform.Find("PublishRank/OtherRankUIRoot/Green/GreenLabel").GetComponent<TextMeshProUGUI>();
			m_PinkButton = Transform.Find("PublishRank/OtherRankUIRoot/Pink").GetComponent<Button>();
			m_PinkLabelTextMeshProUGUI = Transform.Find("PublishRank/OtherRankUIRoot/Pink/PinkLabel").GetComponent<TextMeshProUGUI>();
			m_RankCountdownImage = Transform.Find("PublishRank/OtherRankUIRoot/Pink/RankCountdown").GetComponent<Image>();
			m_RankFillImage = Transform.Find("PublishRank/OtherRankUIRoot/Pink/RankCountdown/RankFill").GetComponent<Image>();
			m_RankCountLabelTextMeshProUGUI = Transform.Find("PublishRank/OtherRankUIRoot/Pink/RankCountdown/RankCountLabel").GetComponent<TextMeshProUGUI>();
			m_PetApplauseRectTransform = Transform.Find("PublishRank/PetApplause").GetComponent<RectTransform>();
			m_CongradulateRectTransform = Transform.Find("PublishRank/Congradulate").GetComponent<RectTransform>();
		}

		/// <summary>
		/// These sub-group overrides only call the base behavior.
		/// </summary>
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
	}
}
