/*
 * Shows a scrollable list of candidate cards cloned from a template and lets the user pick one, in
 * one of two modes chosen by OnOpen's userData. When userData is a List<LifePlayer>, its last
 * entry is the player being matched, the rest become cards via LoadChildDate, and confirming rolls
 * a 50 percent chance to create a new player and save a creation event plus a marriage event.
 * Otherwise the cards come from this year's corner NPCs: GetCornerNpcThisYear generates them when
 * the year flag is unset and stores them as the flag's user data, and confirming runs
 * OnRecognizeClick or offers a direct befriend dialog. Clicking a card records the selection and
 * enables OK, and RemoveNpc keeps the card map, the NPC list, the loaded models and the stored
 * data in step. Closing recycles the camera of each stranger model that was loaded.
 */
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using Button = UnityEngine.UI.Button;

namespace HotFixUIForm
{
	/// <summary>
	/// 公园相亲角
	/// </summary>
	[UIPrefabName(Name = "MatchmakingCornerHelpPanel")]
	public class MatchmakingCornerHelpPanel : UIFormBase
	{
		/// <summary>
		/// Corner-mode candidates; RemoveNpc edits this list and then calls SaveNpcData so the
		/// stored behavior data follows.
		/// </summary>
		List<SpecificStrangerData> cornoerNpcThisYear = null;
		/// <summary>
		/// Template card, the BlindDataItem under Root/temp, cloned once per candidate in both
		/// modes.
		/// </summary>
		private GameObject npcButton;
		/// <summary>
		/// Lets RemoveNpc destroy an NPC's card and lets the click handler clear every highlight.
		/// </summary>
		private Dictionary<SpecificStrangerData, GameObject> npcBtnDic = null;
		private Dictionary<string, bool[]> npcShowWayDic = new Dictionary<string, bool[]>();
		/// <summary>
		/// Handed to CustomHelper.AsyncLoadStranger; RecycaleCam recycles the Normal camera of each
		/// entry on close and then empties it.
		/// </summary>
		private Dictionary<SpecificStrangerData, ModelData> recycleModels = new Dictionary<SpecificStrangerData, ModelData>();
		private bool isCorner;
		/// <summary>
		/// NPC whose card was clicked last in corner mode; the OK handler reads it.
		/// </summary>
		public SpecificStrangerData selectNpc;


		/// <summary>
		/// Child-mode candidates once the matched player has been taken out; LoadChildDate
		/// overwrites their IDs with negative values.
		/// </summary>
		public List<LifePlayer> lifePlayers;
		public LifePlayer CurPlayer;
		/// <summary>
		/// Child-mode cards, kept so a click can clear every highlight.
		/// </summary>
		public List<GameObject> gameObjectPool;
		public LifePlayer selectPlayer;

		[SerializeField]
		private Button m_MatchmakingCornerHelpPanelButton;
		[SerializeField]
		private TextMeshProUGUI m_TitleDesTextMeshProUGUI;
		[SerializeField]
		private RectTransform m_ContentRectTransform;
		[SerializeField]
		private RectTransform m_BlindDataItemRectTransform;
		[SerializeField]
		private RawImage m_PersonHeadRawImage;
		[SerializeField]
		private TextMeshProUGUI m_ApplationLabelTextMeshProUGUI;
		[SerializeField]
		private Button m_ButtonOkButton;
		[SerializeField]
		private Button m_ButtonCanCelButton;

		private string PanelDialogTitle => Constant.LocStr.ParkMatchmakingCorner;

		/// <summary>
		/// Resolved from the container on each access.
		/// </summary>
		private IFixedRandom FixedRandom => App.Make<IFixedRandom>();

		public override void OnInit(object userData)
		{
			base.OnInit(userData);
			cornoerNpcThisYear = new List<SpecificStrangerData>();
			npcBtnDic = new Dictionary<SpecificStrangerData, GameObject>();
			npcButton = m_BlindDataItemRectTransform.gameObject;
		}

		public override async void OnOpen(object userData)
		{
			base.OnOpen(userData);
			// Removes cards left from an earlier open, so they don't pile up in the content area.
			CustomHelper.ClearChilds(m_ContentRectTransform);

			if (userData is List<LifePlayer> list)
			{
				this.lifePlayers = list;
				// The last element is the player being matched; an empty list makes the index -1
				// and throws.
				CurPlayer = this.lifePlayers[list.Count - 1];
				if(CurPlayer.Gender == EnumGender.Male)
				{
					m_ButtonOkButton.transform.Find("ButtonOkLabel").GetComponent<TextMeshProUGUI>().text = "就他了";
				}
				else
				{
					m_ButtonOkButton.transform.Find("ButtonOkLabel").GetComponent<TextMeshProUGUI>().text = "就她了";
				}
				// The list is the caller's own object, so the caller's list loses this entry too.
				this.lifePlayers.Remove(CurPlayer);

				gameObjectPool = new List<GameObject>();
				m_TitleDesTextMeshProUGUI.text = "请为" + CurPlayer.FullName + "挑选1名相亲对象";
				m_TitleDesTextMeshProUGUI.transform.parent.Find("Title").GetComponent<TextMeshProUGUI>().text = "安排相亲";

				// The card-loading task is passed to the fade, and the listener setup below runs
				// only after this await finishes.
				await UIAnim.ShowFade(GameObject, LoadChildDate(), false, false, true);

			}
			else
			{
				if(LifePlayer.SelfPlayer.Gender == EnumGender.Male)
				{
					m_ButtonOkButton.transform.Find("ButtonOkLabel").GetComponent<TextMeshProUGUI>().text = "就他了";
				}
				else
				{
					m_ButtonOkButton.transform.Find("ButtonOkLabel").GetComponent<TextMeshProUGUI>().text = "就她了";
				}
				m_TitleDesTextMeshProUGUI.transform.parent.Find("Title").GetComponent<TextMeshProUGUI>().text = "帮忙相亲";
				m_TitleDesTextMeshProUGUI.text = "请选择相亲对象";


				await UIAnim.ShowFade(GameObject, GetCornerNpcThisYear(), false, false, true);
			}
			
			// OK stays disabled until a card click enables it; clearing listeners first stops
			// handlers from stacking when the panel is opened again.
			m_ButtonOkButton.interactable = false;
			m_ButtonOkButton.onClick.RemoveAllListeners();
			m_ButtonOkButton.AddListenerWithAudio(() =>
			{
				// The lambda captures userData, so it takes the same mode branch that OnOpen took.
				if (userData is List<LifePlayer>)
				{
					// A 50 percent roll decides whether the match succeeds.
					if(CustomHelper.SatisfyProbility(50, true))
					{
						var events = WingjoyEventCache.GetEventList();
						var region = CurPlayer.CurrentRegion;
						var cityLevel = CurPlayer.CurrentCityLevel;
						// Creates a new player with a fresh ID; the event copies the chosen
						// candidate's appellation, gender and stranger data, uses the matched
						// player's region and city level, and passes 0 for both parent IDs.
						var player = App.Make<IRepository>().CreateInstance<LifePlayer>();
						var createEvent = WingjoyEventsFactory.CreateEvent<EventPlayerCreated>(player.ID);
						createEvent.FillData(player.ID, selectPlayer.Appellation, selectPlayer.Gender, region, cityLevel,
							0, 0, false, selectPlayer.StrangerInitData,0);
						player.InitPlayer(createEvent.Appellation, createEvent.Gender, createEvent.Region,
							createEvent.CityLevel, createEvent.FatherID, createEvent.MotherID,
							false, createEvent.Stranger,0,false,true);
						// Both events are saved together through IEventStore after the dialog has
						// been queued.
						events.Add(createEvent);

						events.Add(LifePlayer.CreateChildMarriageEvent(CurPlayer, false, true, false, player.ID));

						DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.None, EnumActivitiesType.None, EnumAnimType.Speaking, 0).SetTitle("安排相亲").AddText(string.Format("在我的撮合下，{0}和{1}坠入爱河了", CurPlayer.GetAppellationName(), selectPlayer.FullName), false, true).Show(EnumDialogPriorityType.LvTwo);

						App.Make<IEventStore>().Save(events);
						CoreHotFix.UI.Close(this);
						ClearYearModelData();
					}
					else
					{
						DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.None, EnumActivitiesType.None, EnumAnimType.Speaking, 0).SetTitle("安排相亲").AddText(string.Format("虽然我极力撮合，{0}仍然没和{1}走到一起，算了，儿孙自有儿孙福吧", CurPlayer.GetAppellationName(), selectPlayer.FullName), false, true).Show(EnumDialogPriorityType.LvTwo);

						CoreHotFix.UI.Close(this);
						ClearYearModelData();
					}

					// On either outcome, the behavior keyed by the matched player's ID is
					// triggered, but only if it is not set yet.
					if(!Life.CurrentLife.IsBehaviorTriggered(string.Format("UrgeChildLoveTo_{0}", CurPlayer.ID)))
					{
						Life.CurrentLife.TriggerBehavior(string.Format("UrgeChildLoveTo_{0}", CurPlayer.ID));
					}
				}
				else
				{
					// The flag is keyed by the NPC's full name and is set by OnRecognizeClick
					// after any attempt, so a second OK on the same NPC lands here instead of
					// rolling again.
					if (Life.CurrentLife.IsBehaviorTriggered(string.Format (Constant.YearBehavior.ParkMatchmakingTryRecognizeFormat, selectNpc.GetFullName())))
					{
						var dialog = DialogFactory.Dialog(EnumDialogType.INC, EnumDialogStyle.None, EnumActivitiesType.Chat, EnumAnimType.Speaking, 0).SetTitle(selectNpc.GetFullName() ?? "").AddStrangerHeadRawImageAfterTitle(selectNpc, EnumPlayerModelCamera.Normal).AddText(string.Format(Constant.LocStr.AgeFormat, selectNpc.Age), false, false);
						// Taking this option befriends the NPC with a favor from calNPCFavor, adds
						// a history line and removes the NPC's card and data.
						dialog.AddAdOption(CoreMain.Loc.GS("[Marriage.Hello]"), "相亲角交友", () =>
						{
							App.Make<Influence>().BecomeFriend(selectNpc.data, EnumAppellation.Friend, calNPCFavor());
							Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[History.MatchmakingCornaer.HaveFriendFormat]"), selectNpc.GetFullName()), EnumDecsribeStyle.None);
							RemoveNpc(selectNpc);
						}, EnumEventType.None, true);
						dialog.AddOption(Constant.LocStr.FoegetIt, null, EnumEventType.None, true, false, "").Show(EnumDialogPriorityType.LvTwo);
					}
					else
					{
						OnRecognizeClick(selectNpc);
					}
				}
			});

			m_ButtonCanCelButton.onClick.RemoveAllListeners();
			// Cancel closes the panel and deletes the models of the child-mode candidates.
			m_ButtonCanCelButton.AddListenerWithAudio(() =>
			{
				CoreHotFix.UI.Close(this);
				ClearYearModelData();
			});
		}

		public override void OnClose(object userData, System.Action closeComplete)
		{
			base.OnClose(userData, closeComplete);
			// Runs after the base close so every stranger model loaded for the cards gives back
			// its Normal camera.
			RecycaleCam();
		}

		private void RecycaleCam()
		{
			foreach(var kline in recycleModels)
			{
				kline.Value.RecycleCamera(EnumPlayerModelCamera.Normal);
			}
			recycleModels.Clear();
		}

		/// <summary>
		/// Builds one card per corner NPC; the head image loads through
		/// CustomHelper.AsyncLoadStranger, and no await happens here.
		/// </summary>
		private async UniTask LoadUI()
		{
			var ui = npcButton;
			npcBtnDic.Clear();
			foreach (var npc in cornoerNpcThisYear)
			{
				var button = GameObject.Instantiate(ui,m_ContentRectTransform).GetComponent<Button>();
				var blindDataTime = npc.GetFullName() + CoreMain.Loc.GS("[ParkPanel.DeData]");
				button.transform.Find("HeadIconRoot/ApplationRoot/ApplationLabel").GetComponent<TextMeshProUGUI>().text = npc.GetFullName();
				button.transform.Find("Age").GetComponent<TextMeshProUGUI>().text = string.Format("{0}岁", npc.Age);
				button.transform.Find("Career").GetComponent<TextMeshProUGUI>().text = npc.data.JobName ?? "";

				CustomHelper.AsyncLoadStranger(npc, button.transform.Find("HeadIconRoot/PersonHead").GetComponent<RawImage>(),recycleModels);
				// Dictionary.Add throws on a repeated key, so each NPC may appear only once in the
				// list.
				npcBtnDic.Add(npc, button.gameObject);
				button.onClick.RemoveAllListeners();
				// The loop clears this card's highlight along with all the others, so the toggle
				// below always switches it on and OK always ends up enabled.
				button.AddListenerWithAudio(() => {

					foreach (var item in npcBtnDic)
					{
						item.Value.transform.Find("Sele").gameObject.SetActive(false);
					}
					selectNpc = npc;
					var sele = button.transform.Find("Sele").gameObject;
					sele.SetActive(!sele.activeSelf);
					m_ButtonOkButton.interactable = sele.activeSelf;
				});
			}
		}

		/// <summary>
		/// 获取今年的相亲角NPC
		/// </summary>
		private async UniTask GetCornerNpcThisYear()
		{
			// Clears the content area before it is filled again.
			CustomHelper.ClearChilds(m_ContentRectTransform);

			//本年度没有生成过npc
			if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.ParkMatchMakingCornerGenerateNpc))
			{
				cornoerNpcThisYear.Clear();
				// The number of candidates comes from FixedRandom.Range(3, 5, false).
				int count = FixedRandom.Range(3, 5,false);
				// Candidates are the opposite gender of the player.
				EnumGender gender = LifePlayer.SelfPlayer.Gender == EnumGender.Male ? EnumGender.Female : EnumGender.Male;    //跟自己异性

				for (int i = 0 ; i < count; i++)
				{
					var npc = CustomHelper.GetBlindDataNpcData(LifePlayer.SelfPlayer, gender, 0);
					cornoerNpcThisYear.Add(npc);
				}
				// Storing the list as the flag's user data lets later opens this year rebuild the
				// same candidates.
				SaveNpcData();
				await LoadUI();
			}
			else
			{
				// The list is reloaded from the stored behavior data only while the in-memory list
				// is empty.
				if(cornoerNpcThisYear.Count==0)
				{
					// The cast expects the stored user data to be a List<SpecificStrangerData>;
					// any other type throws InvalidCastException.
					cornoerNpcThisYear = (List<SpecificStrangerData>)Life.CurrentLife.GetTriggerBehaviorUserData(Constant.YearBehavior.ParkMatchMakingCornerGenerateNpc);
				}
				await LoadUI();
			}
		}

		/// <summary>
		/// 保存这一年相亲角NPC数据
		/// </summary>
		private void SaveNpcData()
		{
			Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.ParkMatchMakingCornerGenerateNpc, cornoerNpcThisYear);
		}

		/// <summary>
		/// 移除某个NPC
		/// </summary>
		/// <param name="npc"></param>
		private void RemoveNpc(SpecificStrangerData npc)
		{
			// The selected card is about to be destroyed, so OK is disabled until another card is
			// clicked.
			m_ButtonOkButton.interactable = false;
			// The indexer throws if this NPC has no card in the map.
			GameObject.Destroy(npcBtnDic[npc]);
			npcBtnDic.Remove(npc);
			ModelFactory.RemoveStrangerModel(npc);
			cornoerNpcThisYear.Remove(npc);
			recycleModels.Remove(npc);
			// Saves the shorter list so reopening this year won't bring the NPC back.
			SaveNpcData();
		}


		/// <summary>
		/// 获取尝试认识的次数
		/// </summary>
		/// <returns></returns>
		private int GetTryRecognizeTimes()
		{
			// Counts all attempts made this year, across every NPC; OnRecognizeClick feeds it into
			// the friend rate.
			return Life.CurrentLife.GetTriggerBehaviorCount(Constant.YearBehavior.ParkMatchmakingTryRecognizeTag);
		}

		/// <summary>
		/// 记录尝试认识记录
		/// </summary>
		private void RecordRecognizeTime()
		{
			Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.ParkMatchmakingTryRecognizeTag);
		}

		/// <summary>
		/// Favor depends on looks: 60 or less uses Range(40, 50), up to 80 uses Range(50, 60), and
		/// anything higher uses Range(60, 70), so looks of 75 fall in the middle band.
		/// </summary>
		private int calNPCFavor()
		{
			int npcFavor = 0;
			if (LifePlayer.SelfPlayer.Looks.Value <= 60)
			{
				npcFavor = FixedRandom.Range(40, 50, false);
			}
			else if (LifePlayer.SelfPlayer.Looks.Value <= 80)
			{
				npcFavor =  FixedRandom.Range(50, 60,false);
			}
			else
			{
				npcFavor =  FixedRandom.Range(60, 70,false);
			}
			return npcFavor;

		}

		/// <summary>
		/// 点击尝试认识CallBack
		/// </summary>
		/// <param name="npc"></param>
		private void OnRecognizeClick(SpecificStrangerData npc)
		{
			// The per-NPC flag is keyed by full name, so two NPCs with the same full name share
			// it.
			if (!Life.CurrentLife.IsBehaviorTriggered (string.Format(Constant.YearBehavior.ParkMatchmakingTryRecognizeFormat,npc.GetFullName())))
			{
				// The attempt count is read before RecordRecognizeTime, so the first attempt of
				// the year passes 0.
				if (CustomHelper.SatisfyProbility(AlgorithmHelper.GetMakeFriendRate(LifePlayer.SelfPlayer, npc.data, GetTryRecognizeTimes()), false))         //有一定几率认识
				{
					App.Make<Influence>().BecomeFriend(npc.data, EnumAppellation.Friend, calNPCFavor());          //NPC与主角加友善

					Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[History.MatchmakingCornaer.HaveFriendFormat]"), npc.GetFullName()), EnumDecsribeStyle.None);
					RemoveNpc(npc);

				}
				else                                                                                               //尝试认识失败
				{
					DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.None, EnumActivitiesType.None, EnumAnimType.Speaking, 0).SetTitle(PanelDialogTitle).AddText(string.Format(CoreMain.Loc.GS("[MatchmakingCorner.RefuseRecognizeFormat]"), npc.GetFullName()), false, false).Show(EnumDialogPriorityType.LvTwo);				//生成对话框
				}
				// Success and failure both count an attempt and set the per-name flag, so the rate
				// for later NPCs takes this try into account.
				RecordRecognizeTime();      //尝试认识次数加1
				Life.CurrentLife.TriggerBehavior(string.Format(Constant.YearBehavior.ParkMatchmakingTryRecognizeFormat, npc.GetFullName()));		//有尝试认识过
			}
			else
			{
				DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.None, EnumActivitiesType.None, EnumAnimType.Speaking, 0).SetTitle(PanelDialogTitle).AddText(string.Format(CoreMain.Loc.GS("[Matchmaking.HadTryRecognizeFormat]"), npc.GetFullName()), false, false).Show(EnumDialogPriorityType.LvTwo);				//生成对话框

			}
		}



		/// <summary>
		/// Builds the child-mode cards and gives each candidate an ID counting down from -1, so
		/// three candidates get -1, -2 and -3; ClearYearModelData deletes models by these IDs.
		/// </summary>
		private async UniTask LoadChildDate()
		{
			int id = -1;

			foreach (var npc in this.lifePlayers)
			{
				npc.ID = id--;
				var ui = npcButton;
				var button = GameObject.Instantiate(ui, m_ContentRectTransform).GetComponent<Button>();
				var blindDataTime = npc.FullName+ CoreMain.Loc.GS("[ParkPanel.DeData]");
				button.transform.Find("HeadIconRoot/ApplationRoot/ApplationLabel").GetComponent<TextMeshProUGUI>().text = npc.FullName;
				button.transform.Find("Age").GetComponent<TextMeshProUGUI>().text = string.Format("{0}岁",npc.Age);
				button.transform.Find("Career").GetComponent<TextMeshProUGUI>().text = npc.StrangerInitData.JobName??"";

				// The model is awaited before the next card is created, so cards appear one at a
				// time.
				var model = await ModelFactory.GetUIModel(npc, null);
				CustomHelper.SetCameraRT(model, EnumPlayerModelCamera.Normal, button.transform.Find("HeadIconRoot/PersonHead").GetComponent<RawImage>());
				// Clicking works as in LoadUI: every highlight is cleared, this card is switched
				// on, selectPlayer is set and OK is enabled.
				gameObjectPool.Add(button.gameObject);

				button.onClick.RemoveAllListeners();
				button.AddListenerWithAudio(() => {

					foreach (var item in gameObjectPool)
					{
						item.transform.Find("Sele").gameObject.SetActive(false);
					}
					selectPlayer = npc;
					var sele = button.transform.Find("Sele").gameObject;
					sele.SetActive(!sele.activeSelf);
					m_ButtonOkButton.interactable = sele.activeSelf;
				});
			}
		}


		/// <summary>
		/// Deletes the player models under the negative IDs from LoadChildDate, and does nothing
		/// while lifePlayers is null.
		/// </summary>
		private void ClearYearModelData()
		{
			if(lifePlayers!=null)
			{
				foreach (var npc in lifePlayers)
				{
					ModelFactory.DeletePlayerModel(npc.ID);
				}
			}
		}

		/// <summary>
		/// Binds the serialized references by hierarchy path, so these paths must match the names
		/// in the prefab.
		/// </summary>
		public override void InstallField()
		{
			base.InstallField();
			m_MatchmakingCornerHelpPanelButton = Transform.GetComponent<Button>();
			m_TitleDesTextMeshProUGUI = Transform.Find("Root/TitleDes").GetComponent<TextMeshProUGUI>();
			m_ContentRectTransform = Transform.Find("Root/Scroll View/Viewport/Content").GetComponent<RectTransform>();
			m_BlindDataItemRectTransform = Transform.Find("Root/temp/BlindDataItem").GetComponent<RectTransform>();
			m_PersonHeadRawImage = Transform.Find("Root/temp/BlindDataItem/HeadIconRoot/PersonHead").GetComponent<RawImage>();
			m_ApplationLabelTextMeshProUGUI = Transform.Find("Root/temp/BlindDataItem/HeadIconRoot/ApplationRoot/ApplationLabel").GetComponent<TextMeshProUGUI>();
			m_ButtonOkButton = Transform.Find("Root/ButtonOk").GetComponent<Button>();
			m_ButtonCanCelButton = Transform.Find("Root/ButtonCanCel").GetComponent<Button>();
		}

		/// <summary>
		/// These overrides only pass through to the base implementation.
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
