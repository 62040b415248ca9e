/*
 * Builds a scrollable list of training items for one family member, lets the player pick some,
 * shows their discounted total and, on confirm, applies the training, shows a message and writes
 * it to the life history. The parent panel's isSignArtClass flag picks the mode in OnOpen. In
 * art-class mode the self player is the trainee, a click selects a single item, and icons and
 * descriptions come from the sing or dance training tables. Otherwise the parent's current player
 * is the trainee and several items can be picked. m_Parent must be set, either serialized or
 * through BindParent, before OnOpen runs, and OnInit must have created the selection list and
 * loaded the row prefab that LoadThings uses. Row clicks update _trainThingsChoosed and totalCost,
 * which the confirm handlers then read.
 */
using System; using System.Collections.Generic; using Cysharp.Threading.Tasks; using SecondLife.API; using SecondLife.Data; using static SecondLife.Data.LifePlayer; using SecondLife.Definition.ConstantVariable; using SecondLife.Game.LifeAudio; using SecondLife.Game.LifeCareer; using SecondLife.Game.LifeDatabase; using SecondLife.Game.LifeDialog; using SecondLife.Game.LifeEvent; using SecondLife.Game.LifeRealtionship; using SecondLife.Helper; using SecondLife.UI; using TMPro; using UnityEngine; using UnityEngine.AddressableAssets; using UnityEngine.UI; using Wingjoy.Framework.Runtime; using Wingjoy.Framework.Runtime.HotFix.UI; using Debug = UnityEngine.Debug;  namespace HotFixUIForm.RelationshipInteractionPanelNS {/// <summary>/// 培训班/// </summary>
public class TrainWindowUIGroup : UIGroupBase { [SerializeField]
 private RelationshipInteractionPanel m_Parent = null; [SerializeField]
 private Image m_TrainWindowRootImage = default;

		[SerializeField]
		private TextMeshProUGUI m_TrainTitleTextMeshProUGUI = default;

		[SerializeField]
		private ScrollRect m_TrainWindowScrollScrollRect = default;

		[SerializeField]
		private TextMeshProUGUI m_TotalDescTextMeshProUGUI = default;

		[SerializeField]
		private Button m_ConfirmTrainButton = default;

		[SerializeField]
		private TextMeshProUGUI m_ConfirmTrainLabelTextMeshProUGUI = default;

		[SerializeField]
		private Button m_btnCloseButton = default;

		/// <summary>
		/// Items passed in as userData on open; LoadThings builds one row per entry.
		/// </summary>
		private List<DoingFamilyTrainingThing> _trainThings;

		private GameObject _trainItem = null;

		/// <summary>
		/// Current selection; LoadThings clears it and both confirm handlers read it.
		/// </summary>
		public List<DoingFamilyTrainingThing> _trainThingsChoosed = null;

		/// <summary>
		/// Sum of the selected items' discounted costs, recomputed by ShowTotalCost on every
		/// selection change.
		/// </summary>
		private long totalCost;

		/// <summary>
		/// Trainee for this opening: the self player in art-class mode, otherwise the parent's
		/// current player.
		/// </summary>
		private LifePlayer curPlayer;

		/// <summary>
		/// Art-class mode only: every selectable row button, kept so a click can clear the other
		/// rows' Choosed marks. OnOpen recreates it only in that mode.
		/// </summary>
		private List<Button> buttonsPool;

		/// <summary>
		/// Cost multiplier set by LoadThings; it stays 1 when the talent gives no percentage.
		/// </summary>
		private float discount = 0;

		public override void InstallField() {
			base.InstallField();
			// Widgets are found by child path; if a path no longer matches the prefab, Find
			// returns null and the GetComponent call throws.
			m_TrainWindowRootImage = Transform.Find("TrainWindowRoot").GetComponent<Image>();
			m_TrainTitleTextMeshProUGUI = Transform.Find("TrainWindowRoot/TrainTitle").GetComponent<TextMeshProUGUI>();
			m_TrainWindowScrollScrollRect = Transform.Find("TrainWindowRoot/TrainWindowScroll").GetComponent<ScrollRect>();
			m_TotalDescTextMeshProUGUI = Transform.Find("TrainWindowRoot/TotalDesc").GetComponent<TextMeshProUGUI>();
			m_ConfirmTrainButton = Transform.Find("TrainWindowRoot/ConfirmTrain").GetComponent<Button>();
			m_ConfirmTrainLabelTextMeshProUGUI = Transform.Find("TrainWindowRoot/ConfirmTrain/ConfirmTrainLabel").GetComponent<TextMeshProUGUI>();
			m_btnCloseButton = Transform.Find("TrainWindowRoot/btnClose").GetComponent<Button>();
		}

		public override void InitSubUIGroup(object userData) {
			base.InitSubUIGroup(userData);
		}

		public override void UpdateSubUIGroup() {
			base.UpdateSubUIGroup();
		}

		public override void OpenSubUIGroup(object userData) {
			base.OpenSubUIGroup(userData);
		}

		public override void DisposeSubUIGroup() {
			base.DisposeSubUIGroup();
		}
		#region function
		public virtual void BindParent(RelationshipInteractionPanel parent) {
			m_Parent = parent;
		}
		#endregion

		/// <summary>
		/// 界面创建时调用
		/// </summary>
		/// <param name="userData"></param>
		public override void OnInit(object userData) {
			base.OnInit(userData);
			_trainThingsChoosed = new List<DoingFamilyTrainingThing>();
			// Row prefab, loaded once here and instantiated for each item in LoadThings.
			_trainItem = DatabaseSet.GetAsset<GameObject>("TrainItem");
			m_ConfirmTrainLabelTextMeshProUGUI.text = Constant.LocStr.OK;
			// Clearing first stops repeated initialisation from stacking close handlers.
			m_btnCloseButton.onClick.RemoveAllListeners();
			m_btnCloseButton.AddListenerWithAudio(() =>
			{
				Close();
			});
		}

		/// <summary>
		/// 界面打开时调用
		/// </summary>
		/// <param name="userData"></param>
		public override void OnOpen(object userData) {
			base.OnOpen(userData);
			// The mode can change between openings, so the trainee and the confirm handler are
			// chosen again each time.
			if (m_Parent.isSignArtClass) {
				curPlayer = LifePlayer.SelfPlayer;
				buttonsPool = new List<Button>();
			}
			else {
				curPlayer = m_Parent.CurrentPlayer;
			}

			// Drops the previous opening's handler so that only the handler for the current mode
			// fires.
			m_ConfirmTrainButton.onClick.RemoveAllListeners();
			if (m_Parent.isSignArtClass) {
				m_ConfirmTrainButton.AddListenerWithAudio(OnArtClassConfirmClick);
			}
			else {
				m_ConfirmTrainButton.AddListenerWithAudio(OnConfirmClick);
			}

			// userData must be a List<DoingFamilyTrainingThing>, or this cast throws.
			_trainThings = (List<DoingFamilyTrainingThing>)userData;
			LoadThings();
		}

		/// <summary>
		/// 界面回收时调用
		/// </summary>
		/// <param name="userData"></param>
		public override void OnClose(object userData) {
			base.OnClose(userData);
			CustomHelper.ClearAssetsInPlace(this);
		}

		public void LoadThings() {
			// Rows are rebuilt from scratch. The selection is emptied and the total text is reset
			// to zero items and zero cost.
			CustomHelper.ClearChilds(m_TrainWindowScrollScrollRect.content);
			_trainThingsChoosed.Clear();
			ShowTotalCost(true);
			// GUID of the single item that gets a free-by-ad button. It is looked up for the
			// parent's current player even in art-class mode.
			var placeThing = LifeRealtionship.YearFamilyAdTrain.GetPlaceId(m_Parent.CurrentPlayer, _trainThings);
			// The talent percentage is truncated to int and then turned into a multiplier: a value
			// of -20 gives (100 - 20) / 100 = 0.8, so an item costing 1000 is shown as 800.
			discount = (int)Life.CurrentLife.TalentValue.SpecialJingDaXiSuan.FamilyTrainPercent;
			if (discount != 0) {
				DebugDev.LogError($"精打细算天赋生效{discount}");
				discount = (100 + discount) / 100;
			}
			else {
				discount = 1;
			}
			foreach (var thing in _trainThings)
			{
				Transform ins = UnityEngine.Object.Instantiate<GameObject>(_trainItem, m_TrainWindowScrollScrollRect.content).transform;

				// An item counts as learned when the trainee's ongoing trainings already hold its
				// GUID. A learned row shows the remaining years instead of the cost, moves to the
				// top and gets a disabled button.
				bool islearned = curPlayer.DoingFamilyTrainingThings.Find(d => d.GUID == thing.GUID) != null;
				ins.Find("CostRoot").gameObject.SetActive(!islearned);
				ins.Find("LeftTimeRoot").gameObject.SetActive(islearned);
				if (islearned)
				{
					ins.SetAsFirstSibling();
					ins.Find("LeftTimeRoot/LeftTime").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[RelationshipInteract.LeftYearFormat]"), thing.RemainingYears);
				}
				else ins.Find("CostRoot/Cost").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(CustomHelper.Round(thing.Cost * discount));


				// In art-class mode the icon and description come from the training tables. With
				// no table entry or no icon, the row keeps the prefab's own icon and text.
				if (m_Parent.isSignArtClass) {
					ArtTrainingItem thingData = GetArtTrainingItemData(thing.GUID);
					if (thingData != null && thingData.Icon != null) {
						thingData.Icon.LoadSprite(ins.Find("Icon").GetComponent<Image>(), new Vector2(150, 150), null, default, m_Parent).Forget();
						ins.Find("ThingDesc").GetComponent<TextMeshProUGUI>().text = thingData.Describe;
					}
				}
				else {
					// The sprite loads asynchronously; Forget starts it without waiting, so the
					// icon can appear after the row.
					thing.GetIcon().LoadSprite(ins.Find("Icon").GetComponent<Image>(), new Vector2(150, 150), null, default, m_Parent).Forget();
					ins.Find("ThingDesc").GetComponent<TextMeshProUGUI>().text = thing.GetDescription();
				}
				ins.Find("ThingName").GetComponent<TextMeshProUGUI>().text = thing.Name;
				ins.Find("Year").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), thing.NeedYear);
				var thingBtn = ins.GetComponent<Button>();
				// A learned row's button is disabled, so it can never enter the selection.
				thingBtn.enabled = !islearned;
				if (!islearned)
				{
					thingBtn.onClick.RemoveAllListeners();
					if (m_Parent.isSignArtClass)
					{
						// Registered in buttonsPool so that ThingArtClassBtnClick can clear every
						// row's mark.
						thingBtn.AddListenerWithAudio(() => { ThingArtClassBtnClick(ins.Find("Choosed").gameObject, thing); });
						buttonsPool.Add(thingBtn);
					}
					else
					{
						// After the reward callback, the item is cultivated on its own with the
						// extra true flag. LoadThings then rebuilds the list, which also drops the
						// current selection.
						if (placeThing == thing.GUID)
						{
							var ad = ins.Find("Ad");
							ad.gameObject.SetActive(true);
							var adBtn = ad.GetComponent<Button>();
							adBtn.onClick.RemoveAllListeners();
							adBtn.AddListenerWithAudio(() =>
							{
								CustomHelper.ShowReward("免费家庭培养", () =>
								{
									var player = m_Parent.CurrentPlayer;
									var ts = new List<DoingFamilyTrainingThing>();
									ts.Add(thing);
									LifePlayer.Cultivate(player, ts, true);
									LoadThings();
								});
							});
						}
						thingBtn.AddListenerWithAudio(() => { ThingBtnClick(ins.Find("Choosed").gameObject, thing); });
					}
				}

			}
		}

		/// <summary>
		/// Uses the row's Choosed mark as the toggle state and keeps the list in step with it; the
		/// Contains checks keep the list free of duplicates.
		/// </summary>
		private void ThingBtnClick(GameObject choosed, DoingFamilyTrainingThing thing)
		{
			if (choosed.activeSelf)
			{
				if (_trainThingsChoosed.Contains(thing))
				{
					_trainThingsChoosed.Remove(thing);
				}
				choosed.SetActive(false);
			}
			else
			{
				if (!_trainThingsChoosed.Contains(thing))
				{
					_trainThingsChoosed.Add(thing);
				}
				choosed.SetActive(true);
			}
			ShowTotalCost();
		}

		/// <summary>
		/// With reset, only the text is zeroed and totalCost is left untouched. Otherwise each item
		/// is rounded separately, the same way as its row price, so 1000 and 500 at 0.8 give 800 +
		/// 400 = 1200.
		/// </summary>
		private void ShowTotalCost(bool reset = false)
		{
			if (reset)
			{
				m_TotalDescTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[RelationshipInteract.TrainTotalCostFormat]"), 0, 0);
				return;
			}
			totalCost = 0;
			foreach (DoingFamilyTrainingThing item in _trainThingsChoosed)
			{
				totalCost += CustomHelper.Round(item.Cost * discount);
			}
			m_TotalDescTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[RelationshipInteract.TrainTotalCostFormat]"), _trainThingsChoosed.Count, CustomHelper.MoneyFormat(totalCost));
		}

		/// <summary>
		/// An empty selection only shows a prompt and keeps the window open. The money check uses
		/// the self player's money whatever curPlayer is, and a zero total skips the check.
		/// </summary>
		private void OnConfirmClick()
		{
			if (_trainThingsChoosed.Count == 0)
			{
                DialogFactory.Dialog(EnumDialogType.System, EnumDialogStyle.ChantTitle, EnumActivitiesType.Skip, EnumAnimType.Skip)
                    .SetTitle(CoreMain.Loc.GS("[RelationshipInteract.Train]"))
                    .AddText(CoreMain.Loc.GS("[Bank.ChooseProject]"))
                    .Show(EnumDialogPriorityType.Urgent, sfxAudio: EnumSfxAudio.Confirm1);
				return;
			}

			if (totalCost != 0 && totalCost > LifePlayer.SelfPlayer.Money.Value)
			{
                DialogFactory.Dialog(EnumDialogType.System, EnumDialogStyle.ChantTitle, EnumActivitiesType.Skip, EnumAnimType.Skip)
                    .SetTitle(CoreMain.Loc.GS("[RelationshipInteract.Train]"))
                    .AddText(CoreMain.Loc.GS("[Train.LackMoney]"))
                    .Show(EnumDialogPriorityType.Urgent, sfxAudio: EnumSfxAudio.Confirm1);
				return;
			}
			Close();
			if (_trainThingsChoosed.Count == 0)
			{
				return;
			}
			// The chosen list is handed over after Close, which does not clear it.
			LifePlayer.Cultivate(curPlayer, _trainThingsChoosed);

			// The message is the formatted appellation, then the item names joined with "、", then
			// the cost suffix; the same text is shown and added to the history.
			var text = string.Format(CoreMain.Loc.GS("[History.FamilyTrain]"), curPlayer.GetAppellationDescribe());
			for (int i = 0; i < _trainThingsChoosed.Count; i++)
			{
				text += _trainThingsChoosed[i].Name;
				if (i < _trainThingsChoosed.Count - 1)
				{
					text += "、";
				}
			}
			text += CoreMain.Loc.GS("[RelationshipInteractionPanel.DeCost]");
			DialogFactory.Dialog(EnumDialogType.System, EnumDialogStyle.ChantTitle, EnumActivitiesType.Skip, EnumAnimType.Skip)
				.SetTitle(CoreMain.Loc.GS("[RelationshipInteract.Train]"))
				.AddText(text)
				.Show(EnumDialogPriorityType.Urgent, sfxAudio: EnumSfxAudio.Confirm1);
			Life.CurrentLife.HistoryRecordAdd(text);
        }

		/// <summary>
		/// 艺术班界面确认点击
		/// </summary>
		private void OnArtClassConfirmClick()
		{
			if (_trainThingsChoosed.Count == 0)
			{
                DialogFactory.Dialog(EnumDialogType.System, EnumDialogStyle.ChantTitle, EnumActivitiesType.Skip, EnumAnimType.Skip)
                    .SetTitle(CoreMain.Loc.GS("[RelationshipInteract.Train]"))
                    .AddText(CoreMain.Loc.GS("[Bank.ChooseProject]"))
                    .Show(EnumDialogPriorityType.Urgent, sfxAudio: EnumSfxAudio.Confirm1);
				return;
			}

			// Subtracts the total from the parent's current player before the window closes.
			m_Parent.CurrentPlayer.MoneyModifyEvent(-totalCost);     
			Close();
			if (_trainThingsChoosed.Count == 0)
            {
				return;
			}
			// Only when the self player has no art training yet: the art type, taken from the
			// first chosen item's GUID, triggers the join event. ChooseArt is called only while
			// SchoolHistory has fewer than 3 entries.
			if (LifePlayer.SelfPlayer.JoinArtTrainType == ArtType.None)
			{
				LifeEventHelper.IsJoinArtTrainingEvent(LifePlayer.SelfPlayer, CurArtClassArtType(_trainThingsChoosed[0].GUID));
				if (LifePlayer.SelfPlayer.SchoolHistory.Count < 3)
                {
					LifePlayer.SelfPlayer.ChooseArt(LifePlayer.SelfPlayer, CurArtClassArtType(_trainThingsChoosed[0].GUID));
				}
			}
			LifePlayer.ArtCultivate(curPlayer, _trainThingsChoosed);
			// Adds a random value from the item's Value range to the integer field named after the
			// art type plus "Ability", for example "DanceAbility".
			if (LifePlayer.SelfPlayer.ArtType != ArtType.None)
			{
				var ability = CustomHelper.RandomInRange(GetArtTrainingItemData(_trainThingsChoosed[0].GUID).Value);
				LifePlayer.SelfPlayer.ModifyIntField($"{LifePlayer.SelfPlayer.ArtType}Ability", ability, ability);
			}

			// The prefix of this message is a fixed string and not a localization key; the item
			// names and the cost suffix follow as in OnConfirmClick.
			var text = $"{m_Parent.CurrentPlayer.GetAppellationDescribe()}帮助你支付了";
			for (int i = 0; i < _trainThingsChoosed.Count; i++)
			{
				text += _trainThingsChoosed[i].Name;
				if (i < _trainThingsChoosed.Count - 1)
				{
					text += "、";
				}
			}
			text += CoreMain.Loc.GS("[RelationshipInteractionPanel.DeCost]");
			DialogFactory.Dialog(EnumDialogType.System, EnumDialogStyle.ChantTitle, EnumActivitiesType.Skip, EnumAnimType.Skip)
				.SetTitle(CoreMain.Loc.GS("[RelationshipInteract.Train]"))
				.AddText(text)
				.Show(EnumDialogPriorityType.Urgent, sfxAudio: EnumSfxAudio.Confirm1);
			Life.CurrentLife.HistoryRecordAdd(text);

			// Fired after the history entry is written.
			Life.CurrentLife.TriggerBehavior("CheckSignUpArtClass");
		}

		/// <summary>
		/// The sing table is checked before the dance table. A GUID found in neither is logged and
		/// treated as Sing.
		/// </summary>
		private ArtType CurArtClassArtType(string guid)
		{
			if (DatabaseSet.GetDatabase<FamilyDatabase>().SingTrainingItems.Find(o => o.TrainGuid == guid) != null)
			{
				DebugDev.LogError("# Sing");
				return (ArtType.Sing);
			}
			if (DatabaseSet.GetDatabase<FamilyDatabase>().DanceTrainingItems.Find(o => o.TrainGuid == guid) != null)
			{
				DebugDev.LogError("# Dance");
				return (ArtType.Dance);
			}
			Debug.Log("###艺术培训班guid找不到");
			return (ArtType.Sing);
		}

		/// <summary>
		/// 点击物体
		/// </summary>
		/// <param name="choosed"></param>
		/// <param name="thing"></param>
		private void ThingArtClassBtnClick(GameObject choosed, DoingFamilyTrainingThing thing)
        {
			// Clears the selection and every pooled mark first. Because the clicked row's own mark
			// is then inactive, the else branch always runs, so a click always leaves exactly that
			// row selected, even when it was already selected.
			_trainThingsChoosed.Clear();
			for (int i = 0; i < buttonsPool.Count; i++)
			{
				buttonsPool[i].transform.Find("Choosed").gameObject.SetActive(false);
			}
			if (choosed.activeSelf)
			{
				if (_trainThingsChoosed.Contains(thing))
				{
					_trainThingsChoosed.Remove(thing);
				}
				choosed.SetActive(false);
			}
			else
			{
				if (!_trainThingsChoosed.Contains(thing))
				{
					_trainThingsChoosed.Add(thing);
				}
				choosed.SetActive(true);
			}
			ShowTotalCost();
		}

		/// <summary>
		/// Searches the sing table and then the dance table, and returns null when neither holds
		/// the GUID.
		/// </summary>
		private ArtTrainingItem GetArtTrainingItemData(string guid)
		{
			var x = DatabaseSet.GetDatabase<FamilyDatabase>().SingTrainingItems.Find(o => o.TrainGuid == guid);
			if (x != null)
			{
				return x;
			}
			var y = DatabaseSet.GetDatabase<FamilyDatabase>().DanceTrainingItems.Find(o => o.TrainGuid == guid);
			if (y != null)
			{
				return y;
			}
			return null;
		}
	} }
