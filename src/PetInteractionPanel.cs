/*
 * Shows one pet in a panel: it loads the pet's 3D model into a raw image, fills the name, age,
 * breed, favor bar and four stat texts, and sends each button to one of seven sub-window groups.
 * Assigning CurPet drives everything else: it drops the outgoing pet's event listeners, sets the
 * owner-only buttons, reloads the texts, registers listeners keyed by the new pet's owner and id,
 * and rebinds tap feedback. Stat change events animate the numbers through SetPropertyUI and keep
 * one DOTween sequence per stat. Item prices are rolled once per in-game year and cached in
 * InteractionPriceDic. OnInit must run before OnOpen, because price refresh reads the databases
 * that InitResourceCache loads.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using TMPro;
using Wingjoy.Framework.Runtime.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using System;
using SecondLife.Helper;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeEvent;
using SecondLife.Definition.ConstantVariable;
using static SecondLife.Data.LifePlayer;
using SecondLife.Game.LifePet;
using SecondLife.API;
using SecondLife.UI;
using SecondLife.Game.LifeDialog;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.Game.LifeAudio;
using System.Threading;
using System.Linq;
using SecondLife.Model3D;
using DG.Tweening.Core.Easing;
using HotFixUIForm.PetInteractionPanelNS;
using static Wingjoy.Framework.Runtime.CoreMain;

namespace HotFixUIForm
{
	[UIPrefabName(Name ="PetInteractionPanel")]
	public class PetInteractionPanel : UIFormBase
	{
        // 子UI
        [SerializeField] FeedWindowUIGroup m_FeedWindowUIGroup;
        [SerializeField] PlayWindowUIGroup m_PlayWindowUIGroup;
        [SerializeField] DressUpWindowUIGroup m_DressUpWindowUIGroup;
        [SerializeField] TrainWindowUIGroup m_TrainWindowUIGroup;
        [SerializeField] MoreWindowUIGroup m_MoreWindowUIGroup;
        [SerializeField] ChoosePetWindowUIGroup m_ChoosePetWindowUIGroup;
        /// <summary>
        /// This group is opened with a KeyValuePair of pet and training data built in
        /// OpenTrainScreen, not with null like the other groups.
        /// </summary>
        [SerializeField] TrainScreenUIGroup m_TrainScreenUIGroup;

        [SerializeField] private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;

        [SerializeField] private Image m_PetTouchAreaImage;
        /// <summary>
        /// Sits on the same node as m_PetTouchAreaImage. It reports taps to OnFeedback once
        /// OnCurPetChanged has called InitComponent with the current pet.
        /// </summary>
        [SerializeField] private PetFeedbackCtrl m_PetTouchAreaPetFeedbackCtrl;
        [SerializeField] RawImage m_PetRawRawImage;
        [SerializeField] private RectTransform m_PetRawRectTransform;
        [SerializeField] private Button m_WalkButton;
        [SerializeField] private Button m_PlayButton;
        [SerializeField] private Button m_FeedButton;
        [SerializeField] private Button m_DressUpButton;
        [SerializeField] private Button m_TrainButton;
		[SerializeField] private Button m_MoreButton;

		[SerializeField] private RectTransform m_PetInfoRectTransform;
		[SerializeField] private Image m_TopInfoImage;
		[SerializeField] private TextMeshProUGUI m_PetNameLabelTextMeshProUGUI;
        [SerializeField] private Image m_GenderIconImage;
        [SerializeField] private TextMeshProUGUI m_PetAgeTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetBreedNameTextMeshProUGUI;
        [SerializeField] private Button m_ChangeNameButton;
        [SerializeField] private Image m_FavorValueImage;
        [SerializeField] private TextMeshProUGUI m_PetMoodLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetMoodTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetHealthLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetHealthTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetIQLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetIQTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetLooksLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetLooksTextMeshProUGUI;

        [SerializeField] private Button m_ReturnButton;

        // 内部变量
        PetData curPet;
        /// <summary>
        /// These hold the outgoing pet after the CurPet setter runs, so RemovePetMsg can rebuild
        /// its listener keys. prePetId is -1 when there was no previous pet, which makes the
        /// removal a no-op.
        /// </summary>
        PetData prePet;
        int prePetId;
        /// <summary>
        /// Every model loaded through CustomHelper.AsyncLoadPet is added here. RecycleCamera
        /// returns each model's Pet camera and empties the list when the panel closes.
        /// </summary>
        List<PetModelData> recyclePets = new List<PetModelData>();

        // 资源缓存
        SpriteAtlas iconAtlas;
        /// <summary>
        /// Maps an item key to its price for food, interaction and dress-up items. It starts empty
        /// from InitResourceCache and is replaced or restored in RefreshInteractionPrice.
        /// </summary>
        public Dictionary<string, int> InteractionPriceDic;
        PetFoodDatabase petFoodDatabase;
        PetInteractionDatabase petInteractionDatabase;
        PetDressUpDatabase petDressUpDatabase;

        /// <summary>
        /// Null from OnOpen until the async model load calls back. OnFeedback returns early while
        /// it is null.
        /// </summary>
        PetModelData modelData;
        /// <summary>
        /// Cancels the pending 20-second sleep delay. It is replaced on each restart and cancelled
        /// on close.
        /// </summary>
        CancellationTokenSource sleepSource;

        // 动画
        Sequence moodSeq, healthSeq, iqSeq, looksSeq;

		/// <summary>
		/// Resolves every serialized reference by its hierarchy path under this panel's Transform.
		/// If a node in the prefab is renamed, Find returns null and the chained call throws here.
		/// </summary>
		public override void InstallField()
		{
			base.InstallField();

            // Each group is created, bound to its child object, then given this panel as parent.
            // InitSubUIGroup later calls OnInit on each group in the same order.
            m_FeedWindowUIGroup = new FeedWindowUIGroup();
            m_FeedWindowUIGroup.BindGameObject(Transform.Find("FeedWindow").gameObject);
            m_FeedWindowUIGroup.BindParent(this);

            m_PlayWindowUIGroup = new PlayWindowUIGroup();
            m_PlayWindowUIGroup.BindGameObject(Transform.Find("PlayWindow").gameObject);
            m_PlayWindowUIGroup.BindParent(this);

            m_DressUpWindowUIGroup = new DressUpWindowUIGroup();
            m_DressUpWindowUIGroup.BindGameObject(Transform.Find("DressUpWindow").gameObject);
            m_DressUpWindowUIGroup.BindParent(this);

            m_TrainWindowUIGroup = new TrainWindowUIGroup();
            m_TrainWindowUIGroup.BindGameObject(Transform.Find("TrainWindow").gameObject);
            m_TrainWindowUIGroup.BindParent(this);

            m_MoreWindowUIGroup = new MoreWindowUIGroup();
            m_MoreWindowUIGroup.BindGameObject(Transform.Find("MoreWindow").gameObject);
            m_MoreWindowUIGroup.BindParent(this);

            m_ChoosePetWindowUIGroup = new ChoosePetWindowUIGroup();
            m_ChoosePetWindowUIGroup.BindGameObject(Transform.Find("ChoosePetWindow").gameObject);
            m_ChoosePetWindowUIGroup.BindParent(this);

            m_TrainScreenUIGroup = new TrainScreenUIGroup();
            m_TrainScreenUIGroup.BindGameObject(Transform.Find("TrainScreen").gameObject);
            m_TrainScreenUIGroup.BindParent(this);

            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TMPro.TextMeshProUGUI>();
			m_PetTouchAreaImage = Transform.Find("Root/ScrollBg/PetModelArea/PetTouchArea").GetComponent<UnityEngine.UI.Image>();
			m_PetTouchAreaPetFeedbackCtrl = Transform.Find("Root/ScrollBg/PetModelArea/PetTouchArea").GetComponent<SecondLife.UI.PetFeedbackCtrl>();
			m_PetRawRawImage = Transform.Find("Root/ScrollBg/PetModelArea/PetRaw").GetComponent<UnityEngine.UI.RawImage>();
            m_PetRawRectTransform = Transform.Find("Root/ScrollBg/PetModelArea/PetRaw").GetComponent<RectTransform>();
            m_WalkButton = Transform.Find("Root/ScrollBg/PetModelArea/PetRaw/Walk").GetComponent<UnityEngine.UI.Button>();
            m_PlayButton = Transform.Find("Root/ScrollBg/PetModelArea/Play").GetComponent<UnityEngine.UI.Button>();
			m_FeedButton = Transform.Find("Root/ScrollBg/PetModelArea/Feed").GetComponent<UnityEngine.UI.Button>();
			m_DressUpButton = Transform.Find("Root/ScrollBg/PetModelArea/DressUp").GetComponent<UnityEngine.UI.Button>();
			m_TrainButton = Transform.Find("Root/ScrollBg/PetModelArea/Train").GetComponent<UnityEngine.UI.Button>();
			m_MoreButton = Transform.Find("Root/ScrollBg/PetModelArea/More").GetComponent<UnityEngine.UI.Button>();

			m_PetInfoRectTransform = Transform.Find("Root/ScrollBg/PetInfo").GetComponent<UnityEngine.RectTransform>();
			m_TopInfoImage = Transform.Find("Root/ScrollBg/PetInfo/TopInfo").GetComponent<UnityEngine.UI.Image>();
			m_PetNameLabelTextMeshProUGUI = Transform.Find("Root/ScrollBg/PetInfo/TopInfo/PetNameLabel").GetComponent<TMPro.TextMeshProUGUI>();
            m_GenderIconImage = Transform.Find("Root/ScrollBg/PetInfo/TopInfo/GenderIcon").GetComponent<Image>();
			m_PetAgeTextMeshProUGUI = Transform.Find("Root/ScrollBg/PetInfo/TopInfo/PetAge").GetComponent<TMPro.TextMeshProUGUI>();
			m_PetBreedNameTextMeshProUGUI = Transform.Find("Root/ScrollBg/PetInfo/TopInfo/PetBreedName").GetComponent<TMPro.TextMeshProUGUI>();
			m_ChangeNameButton = Transform.Find("Root/ScrollBg/PetInfo/TopInfo/ChangeName").GetComponent<UnityEngine.UI.Button>();
			m_FavorValueImage = Transform.Find("Root/ScrollBg/PetInfo/Progress/FavorValue").GetComponent<UnityEngine.UI.Image>();
			m_PetMoodLabelTextMeshProUGUI = Transform.Find("Root/ScrollBg/PetInfo/PetMoodLabel").GetComponent<TMPro.TextMeshProUGUI>();
			m_PetMoodTextMeshProUGUI = Transform.Find("Root/ScrollBg/PetInfo/PetMood").GetComponent<TMPro.TextMeshProUGUI>();
			m_PetHealthLabelTextMeshProUGUI = Transform.Find("Root/ScrollBg/PetInfo/PetHealthLabel").GetComponent<TMPro.TextMeshProUGUI>();
			m_PetHealthTextMeshProUGUI = Transform.Find("Root/ScrollBg/PetInfo/PetHealth").GetComponent<TMPro.TextMeshProUGUI>();
			m_PetIQLabelTextMeshProUGUI = Transform.Find("Root/ScrollBg/PetInfo/PetIQLabel").GetComponent<TMPro.TextMeshProUGUI>();
			m_PetIQTextMeshProUGUI = Transform.Find("Root/ScrollBg/PetInfo/PetIQ").GetComponent<TMPro.TextMeshProUGUI>();
			m_PetLooksLabelTextMeshProUGUI = Transform.Find("Root/ScrollBg/PetInfo/PetLooksLabel").GetComponent<TMPro.TextMeshProUGUI>();
			m_PetLooksTextMeshProUGUI = Transform.Find("Root/ScrollBg/PetInfo/PetLooks").GetComponent<TMPro.TextMeshProUGUI>();
			m_ReturnButton = Transform.Find("Return").GetComponent<UnityEngine.UI.Button>();
		}

		/// <summary>
		/// Forwards the init data to all seven groups after the base call. The groups must already
		/// exist, so InstallField has to run first.
		/// </summary>
		public override void InitSubUIGroup(object userData)
		{
            base.InitSubUIGroup(userData);
            m_FeedWindowUIGroup.OnInit(userData);
            m_PlayWindowUIGroup.OnInit(userData);
            m_DressUpWindowUIGroup.OnInit(userData);
            m_TrainWindowUIGroup.OnInit(userData);
            m_MoreWindowUIGroup.OnInit(userData);
            m_ChoosePetWindowUIGroup.OnInit(userData);
            m_TrainScreenUIGroup.OnInit(userData);
        }

		/// <summary>
		/// Ticks every sub group each frame that the framework updates this form.
		/// </summary>
		public override void UpdateSubUIGroup()
		{
            base.UpdateSubUIGroup();
            m_FeedWindowUIGroup.OnUpdate();
            m_PlayWindowUIGroup.OnUpdate();
            m_DressUpWindowUIGroup.OnUpdate();
            m_TrainWindowUIGroup.OnUpdate();
            m_MoreWindowUIGroup.OnUpdate();
            m_ChoosePetWindowUIGroup.OnUpdate();
            m_TrainScreenUIGroup.OnUpdate();
        }

		/// <summary>
		/// Every sub group gets the same open data as the panel, whether or not that group's window
		/// is shown.
		/// </summary>
		public override void OpenSubUIGroup(object userData)
		{
            base.OpenSubUIGroup(userData);
            m_FeedWindowUIGroup.OnFormOpen(userData);
            m_PlayWindowUIGroup.OnFormOpen(userData);
            m_DressUpWindowUIGroup.OnFormOpen(userData);
            m_TrainWindowUIGroup.OnFormOpen(userData);
            m_MoreWindowUIGroup.OnFormOpen(userData);
            m_ChoosePetWindowUIGroup.OnFormOpen(userData);
            m_TrainScreenUIGroup.OnFormOpen(userData);
        }

		/// <summary>
		/// Releases all seven groups after the base disposal.
		/// </summary>
		public override void DisposeSubUIGroup()
		{
            base.DisposeSubUIGroup();
            m_FeedWindowUIGroup.Release();
            m_PlayWindowUIGroup.Release();
            m_DressUpWindowUIGroup.Release();
            m_TrainWindowUIGroup.Release();
            m_MoreWindowUIGroup.Release();
            m_ChoosePetWindowUIGroup.Release();
            m_TrainScreenUIGroup.Release();
        }

        // 常量
        string PanelDialogTitle => Loc.GS("[Pet.ChangeName]");
        /// <summary>
        /// Compares by reference, so assigning the same PetData again does nothing: no listeners
        /// move and the UI does not reload. Example: open with pet A while curPet is null gives
        /// prePetId -1, and nothing is removed. Switching to pet B then gives prePetId = A.Id, A's
        /// listeners are removed and B's are registered.
        /// </summary>
        public PetData CurPet
        {
            get => curPet;
            set
            {
                if (curPet != value)
                {
                    prePetId = curPet == null ? -1 : curPet.Id;
                    prePet = curPet;
                    curPet = value;
                    OnCurPetChanged();
                    Debug.Log("当前宠物变化，更新UI");
                }
                else
                {
                    Debug.Log("当前宠物没有变化，不必更新UI");
                }
            }
        }

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitResourceCache();
            BindBtns();
        }

        /// <summary>
        /// Order matters here. Prices are refreshed first, then CurPet is assigned, which runs
        /// OnCurPetChanged. modelData is cleared after that, so taps are ignored until the new
        /// model finishes loading.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            RefreshInteractionPrice();

            CurPet = (PetData)userData;
            modelData = null;

            //越界处理，只有大于三岁，且为小狗才出现行走按钮
            m_WalkButton.gameObject.SetActive(SecondLife.Data.LifePlayer.SelfPlayer.Age.Value >= 3 && CurPet.GetSpeciesData().Name == "狗");
            // Old listeners are cleared before adding, so repeated opens keep exactly one handler
            // that opens ParkPanel. The button is shown only when the player's age is at least 3
            // and the species name equals the fixed name in the condition.
            m_WalkButton.onClick.RemoveAllListeners();
            m_WalkButton.onClick.AddListener(() =>
            {
                CoreHotFix.UI.Open<ParkPanel>(OpenMode.TopSwitch);
            });

            // The load is fire-and-forget with expand false, so it runs alongside the fade. The
            // callback stores the model and calls ShowWill, which OnClose reverses with HideWill.
            CustomHelper.AsyncLoadPet(CurPet, m_PetRawRawImage, recyclePets, EnumPetModelCamera.Pet, expand: false, act: (data) =>
            {
                modelData = data;
                modelData.ShowWill();
            }).Forget();
            // 开启眯眼计时
            StartCountDownForSleep().Forget();
            
            // Both groups reset their load state on each open, so they load again for whatever pet
            // is now current.
            m_DressUpWindowUIGroup.ResetLoadState();
            m_PlayWindowUIGroup.ResetLoadState();
            // OnOpen is async void, so the framework does not wait for this fade to finish.
            await UIAnim.ShowFade(GameObject);
        }

		/// <summary>
		/// Teardown order: hide the model if it has loaded, return the cameras, stop the sleep
		/// timer, run the base close, and finally clear the assets held by this panel.
		/// </summary>
		public override void OnClose(object userData, Action closeComplete)
		{
            modelData?.HideWill();
            RecycleCamera();
			sleepSource.SafeCancel();
            base.OnClose(userData, closeComplete);
            CustomHelper.ClearAssetsInPlace(this);
		}

		/// <summary>
		/// Asks each collected model to give back its Pet camera, then clears the list so the same
		/// model is not recycled twice.
		/// </summary>
		public void RecycleCamera()
        {
            foreach (var petmodel in recyclePets)
            {
                petmodel.RecycleCamera(EnumPetModelCamera.Pet);
            }
            recyclePets.Clear();
        }

        /// <summary>
        /// Loads the model with expand true and hooks RotateHelper to the touch image and the Pet
        /// camera around the model root's local position. The callback passed to RotateHelper plays
        /// a random animation.
        /// </summary>
        void SetPetRotate()
        {
            CustomHelper.AsyncLoadPet(CurPet, m_PetRawRawImage, recyclePets, EnumPetModelCamera.Pet, expand: true, act:(modelData) =>
            {
                var petCamera = modelData.GetCamera(EnumPetModelCamera.Pet);
                var petPos = modelData.Root.localPosition;
                RotateHelper.RotateToPoint(m_PetTouchAreaImage, petCamera.transform, petPos, Vector3.up, act: () =>
                {
                    modelData.PlayRandomAnim();
                });
            }).Forget();
        }

        /// <summary>
        /// Listeners are removed before LoadUI registers new ones, so events from the outgoing pet
        /// stop updating this panel. The feed and dress-up groups refresh against the new CurPet.
        /// </summary>
        void OnCurPetChanged()
        {
            RemovePetMsg(prePetId);
            SwitchBtnState();
            LoadUI();
            m_FeedWindowUIGroup.RefreshFoods();
            m_DressUpWindowUIGroup.CheckRefreshMyDressups();

            m_PetTouchAreaPetFeedbackCtrl.InitComponent(CurPet, (invoke, part) =>
            {
                OnFeedback(invoke, part);
            });
        }

        // 玩家对自己的宠物有权限
        void SwitchBtnState()
        {
            // Only the owner can dress up, use the More menu or rename. For someone else's pet,
            // the first two buttons are disabled and the rename button is hidden.
            bool playerIsOwner = CurPet.OwnerId == SelfPlayer.ID;
            m_DressUpButton.interactable = playerIsOwner;
            m_MoreButton.interactable = playerIsOwner;
            m_ChangeNameButton.gameObject.SetActive(playerIsOwner);
        }

        /// <summary>
        /// Writes every value straight into the texts with no animation. SetPropertyUI later parses
        /// these texts as the old value. Sprite names are built from Gender. Favor is treated as 0
        /// to 100, so a value of 60 gives a fill of 0.6.
        /// </summary>
        void LoadUI()
        {
            m_PetNameLabelTextMeshProUGUI.text = CurPet.Name;
            m_GenderIconImage.sprite = iconAtlas.GetSprite($"Gender_{CurPet.Gender}Icon");
            m_GenderIconImage.SetNativeSize();
            m_PetAgeTextMeshProUGUI.text = string.Format(Loc.GS("[Property.AgeFormat]"), CurPet.Age.Value);
            m_PetBreedNameTextMeshProUGUI.text = CurPet.GetBreedData().Name;
            m_FavorValueImage.fillAmount = CurPet.Favorbility.Value * 1f / 100;
            m_PetMoodTextMeshProUGUI.text = CurPet.Mood.Value.ToString();
            m_PetHealthTextMeshProUGUI.text = CurPet.Health.Value.ToString();
            m_PetIQTextMeshProUGUI.text = CurPet.IQ.Value.ToString();
            m_PetLooksTextMeshProUGUI.text = CurPet.Looks.Value.ToString();

            m_TopInfoImage.sprite = iconAtlas.GetSprite($"Img_PetInfoNameBg{CurPet.Gender}");
            m_FavorValueImage.sprite = iconAtlas.GetSprite($"Img_PetInfo_SliderFill{CurPet.Gender}");
            RegistryCurPetUIMsg();
        }

        /// <summary>
        /// Each key is formatted with the owner id and pet id, so events for other pets do not
        /// reach this panel. The name uses the UI message system, while the other six use the life
        /// event dispatcher.
        /// </summary>
        void RegistryCurPetUIMsg()
        {
            RegisterUIMessageReceiver(string.Format(Constant.UIMsg.PetNameChangeFormat, CurPet.OwnerId, CurPet.Id), PetNameChangeReceiver);
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetFavorbilityChangeFormat, CurPet.OwnerId, CurPet.Id), PetFavorbilityChangeReceiver);
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetMoodChangeFormat, CurPet.OwnerId, CurPet.Id), PetMoodChangeReceiver);
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetHealthChangeFormat, CurPet.OwnerId, CurPet.Id), PetHealthChangeReceiver);
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetIQChangeFormat, CurPet.OwnerId, CurPet.Id), PetIQChangeReceiver);
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetLooksChangeFormat, CurPet.OwnerId, CurPet.Id), PetLooksChangeReceiver);
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetAgeChangeFormat, CurPet.OwnerId, CurPet.Id), OnPetAgeChange, false);
        }

		private void RemovePetMsg(int id)
		{
            // -1 is the value the CurPet setter stores when there was no previous pet.
            if (id == -1)
            {
                return;
            }

			// These keys are built from prePet, which still holds the outgoing pet when
			// OnCurPetChanged calls this, so they use the old pet's owner and id; prePetId only
			// decides whether removal runs at all.
			RemoveUIMessageReceiver(string.Format(Constant.UIMsg.PetNameChangeFormat, prePet.OwnerId, prePet.Id), PetNameChangeReceiver);
			CustomHelper.LifeEventRemoveListener(string.Format(Constant.UIMsg.PetFavorbilityChangeFormat, prePet.OwnerId, prePet.Id), PetFavorbilityChangeReceiver);
			CustomHelper.LifeEventRemoveListener(string.Format(Constant.UIMsg.PetMoodChangeFormat, prePet.OwnerId, prePet.Id), PetMoodChangeReceiver);
			CustomHelper.LifeEventRemoveListener(string.Format(Constant.UIMsg.PetHealthChangeFormat, prePet.OwnerId, prePet.Id), PetHealthChangeReceiver);
			CustomHelper.LifeEventRemoveListener(string.Format(Constant.UIMsg.PetIQChangeFormat, prePet.OwnerId, prePet.Id), PetIQChangeReceiver);
			CustomHelper.LifeEventRemoveListener(string.Format(Constant.UIMsg.PetLooksChangeFormat, prePet.OwnerId, prePet.Id), PetLooksChangeReceiver);
			CustomHelper.LifeEventRemoveListener(string.Format(Constant.UIMsg.PetAgeChangeFormat, prePet.OwnerId, prePet.Id), OnPetAgeChange);
		}

        // 每年随机一次
        void RefreshInteractionPrice()
        {
			// The yearly behavior key decides whether prices are rolled. On the first call in a
			// year, the three database price maps are merged and stored as that behavior's user
			// data. ToDictionary throws if the same key appears in two databases.
			string key = Constant.YearBehavior.GetPetInteractionPriceData;
			if (!Life.CurrentLife.IsBehaviorTriggered(key))
			{
				var foodPrice = petFoodDatabase.GetFoodPrice();
				var interactionPrice = petInteractionDatabase.GetInteractItemPrice();
				var dressupPrice = petDressUpDatabase.GetDressUpItemPrice();
				InteractionPriceDic = foodPrice.Concat(interactionPrice).Concat(dressupPrice).ToDictionary(k => k.Key, v => v.Value);
				CoreHotFix.UI.SendUIMessage(Constant.UIMsg.PetInteractionPriceChanged);
				Life.CurrentLife.TriggerBehavior(key, InteractionPriceDic);
			}
			else
			{
                // Count is zero only when the dictionary is still the empty one from
                // InitResourceCache. In that case the stored dictionary is restored by cast and
                // the price message is sent again; later opens keep the current map.
                if (InteractionPriceDic.Count == 0)
                {
					InteractionPriceDic = (Dictionary<string, int>)Life.CurrentLife.GetTriggerBehaviorUserData(key);
					CoreHotFix.UI.SendUIMessage(Constant.UIMsg.PetInteractionPriceChanged);
				}
			}
		}

        /// <summary>
        /// Looks up the child named "Pet" plus the enum name, so Mood resolves to the PetMood text.
        /// The current text is parsed as the old value. Example: text "40" with num 55 shows the up
        /// arrow and counts 40 to 55 over 2.5 seconds. An equal value or non-numeric text returns
        /// null. Only the arrow sequence is returned, not the number tween.
        /// </summary>
        Sequence SetPropertyUI(EnumPropertyUI enumPropertyUI, int num)
        {
            Sequence result = null;
            var uiText = m_PetInfoRectTransform.transform.Find($"Pet{enumPropertyUI}").GetComponent<TextMeshProUGUI>();

            // 显示更改属性变化
            if (uiText)
            {
                if (int.TryParse(uiText.text, out int origin))
                {
                    if (origin == num)
                    {
                        return result;
                    }

                    var upArrow = uiText.transform.Find("UpArrow");
                    var downArrow = uiText.transform.Find("DownArrow");
                    // Both arrows are hidden first, so only the arrow that matches this change's
                    // direction is left animating.
                    upArrow.gameObject.SetActive(false);
                    downArrow.gameObject.SetActive(false);
                    result = UIAnim.UpAndDown(origin > num ? downArrow : upArrow);
                    UIAnim.NumberChangeInText(origin, num, 2.5f, uiText);
                }
                else
                {
                    uiText.text = num.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Runs once from OnInit. The atlas and the three databases stay cached for the life of the
        /// form.
        /// </summary>
        void InitResourceCache()
        {
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            InteractionPriceDic = new();
            petFoodDatabase = DatabaseSet.GetDatabase<PetFoodDatabase>();
            petInteractionDatabase = DatabaseSet.GetDatabase<PetInteractionDatabase>();
            petDressUpDatabase = DatabaseSet.GetDatabase<PetDressUpDatabase>();
        }

        /// <summary>
        /// Called once from OnInit. The return button's listeners are cleared before the return
        /// handler, which closes this panel, is attached.
        /// </summary>
        void BindBtns()
        {
            m_FeedButton.AddListenerWithAudio(OnFeedClick);
            m_PlayButton.AddListenerWithAudio(OnPlayClick);
            m_DressUpButton.AddListenerWithAudio(OnDressUpClick);  
            m_TrainButton.AddListenerWithAudio(OnTrainClick);
            m_MoreButton.AddListenerWithAudio(OnMoreClick);
            m_ChangeNameButton.AddListenerWithAudio(OnChangeNameClick);

            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this);
            }, GameObject);
        }

        /// <summary>
        /// Opens the pet chooser with no data.
        /// </summary>
        public void OpenChoosePetWindow()
        {
            m_ChoosePetWindowUIGroup.Open(null);
        }

        // 20秒后宠物会眯眼
        public async UniTaskVoid StartCountDownForSleep()
        {
            sleepSource.SafeCancel();
            sleepSource = new CancellationTokenSource();
            await UniTask.Delay(TimeSpan.FromSeconds(20f), cancellationToken: sleepSource.Token);
            modelData.GoSleep().Forget();
        }

        /// <summary>
        /// The key uses the yearly FeedPet format with the pet id. The blocking dialog appears only
        /// when that behavior is already triggered and DebugClose is true; otherwise the feed
        /// window always opens.
        /// </summary>
        void OnFeedClick()
        {
			if (Life.CurrentLife.IsBehaviorTriggered(string.Format(Constant.YearBehavior.FeedPet, CurPet.Id)) && CustomHelper.DebugClose)
			{
				DialogFactory.Dialog(
                EnumDialogType.Option,
				EnumDialogStyle.Standard,
				EnumActivitiesType.None,
				EnumAnimType.Normal,
				0, null
				).SetTitle(
				Constant.LocStr.PetFeed
				).AddText(
				string.Format(Loc.GS("[Pet.HadBreedingThisYearFormat]"), CurPet.Name)
				).Show();
			}
            else
            {
                m_FeedWindowUIGroup.Open(null);
            }
		}

        void OnPlayClick()
        {
            m_PlayWindowUIGroup.Open(null);
		}

        void OnMoreClick()
        {
            m_MoreWindowUIGroup.Open(null);
        }
        /// <summary>
        /// Renaming is allowed once per year for each owner and pet pair. After the check passes,
        /// an input dialog is shown with the current name, and resultName follows the field through
        /// setValueAct.
        /// </summary>
        void OnChangeNameClick()
        {

			if (Life.CurrentLife.IsBehaviorTriggered(String.Format(Constant.YearBehavior.ChangePetNameFormat, CurPet.OwnerId, CurPet.Id)))
			{
				DialogFactory.Dialog(
				EnumDialogType.Option,
				EnumDialogStyle.Standard,
				EnumActivitiesType.None,
				EnumAnimType.Normal,
				0, null
				).SetTitle(
				PanelDialogTitle
				).AddText(
				Loc.GS("[Pet.HadChangeName]")
				).Show();
				return;
			}
			string resultName = string.Empty;
            DialogFactory.Dialog(
            EnumDialogType.Input,
            EnumDialogStyle.Standard,
            EnumActivitiesType.None,
            EnumAnimType.Normal,
            0, null
            ).SetTitle(
            PanelDialogTitle
            ).AddText(
            string.Format(Loc.GS("[ActivityPanelLogic.Police.ChangeNameProcedure1]"), curPet.Name)
            ).AddInputField(
            curPet.Name,
            out TMP_InputField field,
            setValueAct: (str) => { resultName = str; }
            ).AddOption(
            Constant.LocStr.OK,
            () =>
            {
                // CheckInput uses a limit of 5. On failure the field is reset to the current name
                // and the dialog stays on this step.
                if (!CustomHelper.CheckInput(field.text, "名称非法", 5, "名字最多五个字符", "请输入合法名称"))
                {
                    field.text = curPet.Name;
                    return;
                }
                OnConfirmNameClick(resultName);
            }).AddCloseOption(
            Constant.LocStr.LetMeThink
            ).Show();
        }

        // 用这个数据尝试更改名字
        void OnConfirmNameClick(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
				DialogFactory.Dialog(
				EnumDialogType.Option,
				EnumDialogStyle.Standard,
				EnumActivitiesType.None,
				EnumAnimType.Normal,
				0, null
				).SetTitle(
				PanelDialogTitle
				).AddText(
				// 新名字可不能为空哦，宝宝会伤心的
				Loc.GS("[Pet.ChangeNameTip]")
				).Show();
                return;
            }

			if (!CustomHelper.NoIllegalCharacterCheck(name))
			{
				DialogFactory.Dialog(
				EnumDialogType.Option,
				EnumDialogStyle.Standard,
				EnumActivitiesType.None,
				EnumAnimType.Normal,
				0, null
				).SetTitle(
				PanelDialogTitle
				).AddText(
				// 新名字包含非法字符
				Loc.GS("[Pet.ChangeNameInvild]")
				).Show();
				return;
			}

			// The filter masks sensitive words with '*'. Any '*' in the result rejects the name,
			// including one the user typed.
			if (SensitiveWordFilterHelper.Filter(name, '*').Contains("*"))
			{
				DialogFactory.Dialog(
				EnumDialogType.Option,
				EnumDialogStyle.Standard,
				EnumActivitiesType.None,
				EnumAnimType.Normal,
				0, null
				).SetTitle(
				PanelDialogTitle
				).AddText(
				// 新名字包含非法字符
				Loc.GS("[Pet.ChangeNameInvild]")
				).Show();
				return;
			}

			if (name.Length > 6)
			{
				DialogFactory.Dialog(
				EnumDialogType.Option,
				EnumDialogStyle.Standard,
				EnumActivitiesType.None,
				EnumAnimType.Normal,
				0, null
				).SetTitle(
				PanelDialogTitle
				).AddText(
				// 新名字最好不要超过6个字母或者3个汉字哦
				Loc.GS("[Pet.PetNameCount]")
				).Show();
                return;
			}

			DialogFactory.Dialog(
            EnumDialogType.Input,
            EnumDialogStyle.Standard,
            EnumActivitiesType.None,
            EnumAnimType.Normal,
            0, null
            ).SetTitle(
            PanelDialogTitle
            ).AddText(
            // 要把我的名字改成[{newName}]吗？这会让我感到非常开心的
            string.Format(Loc.GS("[Pet.ChangeNameConfirm]"), name)
            ).AddOption(
            Constant.LocStr.OK,
            () =>
            {
				// After the rename, the label is read back from curPet and the yearly behavior is
				// triggered, so the next attempt this year shows the already-renamed dialog.
				LifePlayer.ChangePetName(SelfPlayer, CurPet, name);
                m_PetNameLabelTextMeshProUGUI.text = curPet.Name;

				Life.CurrentLife.TriggerBehavior(string.Format(Constant.YearBehavior.ChangePetNameFormat, CurPet.OwnerId, CurPet.Id));
			}).AddCloseOption(
            Constant.LocStr.LetMeThink
            ).Show();
        }


        void OnDressUpClick()
        {
            m_DressUpWindowUIGroup.Open(null);
        }

		void OnTrainClick()
		{
			m_TrainWindowUIGroup.Open(null);
		}

		/// <summary>
		/// Reads the name from the event payload, not from CurPet.
		/// </summary>
		void PetNameChangeReceiver(object data)
        {
            m_PetNameLabelTextMeshProUGUI.text = ((PetData)data).Name;
        }

        /// <summary>
        /// Uses the same 0 to 100 to fill mapping as LoadUI.
        /// </summary>
        void PetFavorbilityChangeReceiver(object data, EventArgs args)
        {
			m_FavorValueImage.fillAmount = ((PetData)data).Favorbility.Value * 1f / 100;
		}

        /// <summary>
        /// Kills the previous mood arrow sequence before SetPropertyUI starts a new one. A null
        /// result simply leaves no sequence to kill next time.
        /// </summary>
        void PetMoodChangeReceiver(object data, EventArgs args)
        {
            moodSeq?.Kill();
            moodSeq = SetPropertyUI(EnumPropertyUI.Mood, ((PetData)data).Mood.Value);
        }

        void PetHealthChangeReceiver(object data, EventArgs args)
        {
			healthSeq?.Kill();
			healthSeq = SetPropertyUI(EnumPropertyUI.Health, ((PetData)data).Health.Value);
		}

        void PetIQChangeReceiver(object data, EventArgs args)
        {
			iqSeq?.Kill();
            iqSeq = SetPropertyUI(EnumPropertyUI.IQ, ((PetData)data).IQ.Value);
		}

        void PetLooksChangeReceiver(object data, EventArgs args)
        {
			looksSeq?.Kill();
            looksSeq = SetPropertyUI(EnumPropertyUI.Looks, ((PetData)data).Looks.Value);
        }

        /// <summary>
        /// Reads the age from CurPet, not from the event arguments.
        /// </summary>
        void OnPetAgeChange(object sender, EventArgs eventArgs)
		{
			m_PetAgeTextMeshProUGUI.text = string.Format(Loc.GS("[Property.AgeFormat]"), CurPet.Age.Value);
		}

        // 宠物回应点击反馈
        void OnFeedback(EnumFeedbackInvoke invoke, EnumPetModelPart part)
        {
            // A tap that arrives before the model finishes loading is ignored.
            if (modelData == null)
            {
                return;
            }
            // A tap on a sleeping pet only wakes it: the sleep timer restarts and AI animation
            // resumes. No interaction is played and no click is recorded.
            if (modelData.CurrentAnimUse == EnumPetAnimUse.Sleep)
            {
                StartCountDownForSleep().Forget();
                modelData.SimulateAIAnim().Forget();
                return;
            }
            // The base animation is looked up by the kind of tap and the model part that was
            // touched.
            var basicAnim = DatabaseSet.GetDatabase<PetInteractPerformanceDatabase>().FindBaseInteractAnim(invoke, part);
            var useAnminUse = EnumPetAnimUse.Interact;
            // 好感度低时有15%几率（或未开启DebugClose时）转化反馈为攻击
            if (CurPet.Favorbility.Value < 25 && invoke == EnumFeedbackInvoke.Single)
            {
                // With DebugClose false, every single tap at favor below 25 becomes an attack;
                // otherwise it is a 15 percent roll.
                if (CustomHelper.SatisfyProbility(15f) || !CustomHelper.DebugClose)
                {
                    useAnminUse = EnumPetAnimUse.Attack;
                    basicAnim = "Origin_Agression";
                }
            }
            // The click is recorded for every tap that reaches this point, whether it ended as an
            // interaction or an attack.
            modelData.PlayAnim(basicAnim, useAnminUse).Forget();
            LifePlayer.RecordPetBehavior(CurPet, EnumPetBehavior.Click);
        }

        /// <summary>
        /// Bundles the pet and its training data into one KeyValuePair, which the train screen
        /// group receives as its open data.
        /// </summary>
        public void OpenTrainScreen(PetData petdata, PetTrainData trainData)
        {
            m_TrainScreenUIGroup.Open(new KeyValuePair<PetData, PetTrainData>(petdata, trainData));
        }

        // 训练获得新道具时
        public void RefreshTrainWindow()
        {
            // Rebuilds the training window's UI so new items it shows appear without reopening it.
            m_TrainWindowUIGroup.RefreshUI();
        }
	}
}
