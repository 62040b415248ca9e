/*
 * Entry form for a pet contest: the player picks one pet and one of two contest types, then pays a
 * fixed 500 fee to start the contest. The ContestType and ChoosePet property setters both call
 * CheckConfirmBtn, so confirm only becomes clickable once both are set. ConfirmPet shows the
 * chosen pet's 3D model through a render-texture camera, then types out owner, pet name and
 * age/breed text. It runs these under generateEntranPaperSource, which is cancelled on a new pet,
 * on confirm and on close. Confirming opens PetCompetitionProcedurePanel with the pet and contest
 * type as a key/value pair.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using CatLib;
using SecondLife.API;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using static SecondLife.Definition.ConstantVariable.Constant;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using HotFixUIForm.PetCompetitionEntrantsPanelNS;
using Loc = Wingjoy.Framework.Runtime.CoreMain.Loc;
using CoreHotFix = Wingjoy.Framework.Runtime.HotFix.CoreHotFix;
using UIEnumOpenMode = Wingjoy.Framework.Runtime.HotFix.UI.OpenMode;
using UIEnumUIPrefabName = Wingjoy.Framework.Runtime.UI.UIPrefabName;
using UIFormBase = Wingjoy.Framework.Runtime.HotFix.UI.UIFormBase;
using Random = UnityEngine.Random;
using UnityEngine;
using UnityEngine.UI;
using TextMeshProUGUI = TMPro.TextMeshProUGUI;

namespace HotFixUIForm
{
    [UIEnumUIPrefabName(Name = "PetCompetitionEntrantsPanel")]
    public class PetCompetitionEntrantsPanel : UIFormBase
    {
        [SerializeField] private ChoosePetWindowUIGroup m_ChoosePetWindowUIGroup;

        [SerializeField] private RectTransform m_RootRectTransform;

        [SerializeField] private Button m_ChoosePetButton;

        [SerializeField] private Image m_RawRootImage;

        [SerializeField] private RawImage m_RawRawImage;

        [SerializeField] private TextMeshProUGUI m_OwnerNameTextMeshProUGUI;

        [SerializeField] private TextMeshProUGUI m_PetNameTextMeshProUGUI;

        [SerializeField] private TextMeshProUGUI m_PetInfoTextMeshProUGUI;

        [SerializeField] private Toggle m_TrainProjToggle;

        [SerializeField] private Toggle m_BeautyProjToggle;

        [SerializeField] private TextMeshProUGUI m_FeeTextMeshProUGUI;

        [SerializeField] private Button m_ConfirmButton;

        [SerializeField] private Button m_ReturnButton;
        /// <summary>
        /// Backing field for ContestType; assign through the property so the confirm button state
        /// follows.
        /// </summary>
        private EnumPetContest contestType;
        private PetData choosePet;
        /// <summary>
        /// Model of the currently shown pet; its head camera is recycled whenever another pet is
        /// shown or the form closes.
        /// </summary>
        private PetModelData petModel;//选择的宠物模型
        /// <summary>
        /// Stays null until the first ConfirmPet; cancellation goes through SafeCancel at every
        /// call site.
        /// </summary>
        private CancellationTokenSource generateEntranPaperSource;

        #region 数据更新

        /// <summary>
        /// 参赛项目类型
        /// </summary>
        private EnumPetContest ContestType
        {
            get { return contestType; }
            set
            {
                // The field is stored before the callback so CheckConfirmBtn sees the new value.
                contestType = value;
                OnContestTypeChange();
            }
        }
        /// <summary>
        /// 选择的宠物数据
        /// </summary>
        private PetData ChoosePet
        {
            get { return choosePet; }
            set
            {
                choosePet = value;
                OnChoosePetChange();
            }
        }
        #endregion

        #region 界面状态
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_ReturnButton.onClick.RemoveAllListeners();
            // The form's GameObject is passed along with the close callback to the return-listener
            // helper.
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () => { CoreHotFix.UI.Close(this); }, GameObject);
        }

        /// <summary>
        /// async void, so the fade is awaited here but callers of OnOpen do not wait for it.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RefreshUI();
            await UIAnim.ShowFade(GameObject);
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            // Makes the model root visible again before its camera is recycled; ConfirmPet leaves
            // that root hidden.
            petModel?.Root.gameObject.SetActive(true);
            petModel?.RecycleCamera(EnumPetModelCamera.头像);
            // Stops any typewriter text still running, so it does not keep writing into this panel
            // after it closes.
            generateEntranPaperSource.SafeCancel();
            // Lets the toggle group have no toggle on again, so RefreshUI can switch both toggles
            // off on the next open.
            m_BeautyProjToggle.group.allowSwitchOff = true;
            base.OnClose(userData, closeComplete);
        }

        private void RefreshUI()
        {
            // Drops the reference without recycling; OnClose already recycled the camera of the
            // previous model.
            petModel = null;
            m_RawRootImage.gameObject.SetActive(false);
            m_ChoosePetButton.gameObject.SetActive(true);
            m_OwnerNameTextMeshProUGUI.text = "";
            m_PetNameTextMeshProUGUI.text = "";
            m_PetInfoTextMeshProUGUI.text = "";
            m_TrainProjToggle.isOn = false;
            m_TrainProjToggle.onValueChanged.AddListener((b) =>
            {
                // The first toggle change turns off allowSwitchOff, so from then on the group
                // keeps one contest type selected.
                if (m_BeautyProjToggle.group.allowSwitchOff)
                {
                    m_BeautyProjToggle.group.allowSwitchOff = false;
                }
                // Only the toggle turning on sets the type; the event from the other toggle
                // turning off is ignored.
                if (b)
                {
                    ContestType = EnumPetContest.Train;
                }
            });

            m_BeautyProjToggle.isOn = false;
            m_BeautyProjToggle.onValueChanged.AddListener((b) =>
            {
                if (m_BeautyProjToggle.group.allowSwitchOff)
                {
                    m_BeautyProjToggle.group.allowSwitchOff = false;
                }
                if (b)
                {
                    ContestType = EnumPetContest.Beauty;
                }
            });
            // Setting both through the properties runs CheckConfirmBtn, which leaves confirm
            // disabled until a pet and a type are chosen.
            ContestType = EnumPetContest.None;
            ChoosePet = null;

            m_ConfirmButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_ConfirmButton, OnConfirmClick);
            m_ChoosePetButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_ChoosePetButton, OnChoosePetClick);
        }

        void OnConfirmClick()
        {
            // The fee is fixed: 499 money shows the not-enough dialog, while 500 passes and leaves
            // 0 after the deduction below.
            if (LifePlayer.SelfPlayer.Money.Value < 500)
            {
                DialogFactory.Dialog(EnumDialogType.Story)
                    .SetTitle(Loc.GS("[Constant.LocStr.PetCompetition]")).AddText(
                        Loc.GS("[PetCompetitionEntrantsPanel.MoneyNotEnough]"))
                    .Show(EnumDialogPriorityType.high, sfxAudio: EnumSfxAudio.Mouse_2);
                return;
            }
            // Cancels the entry-form typing before moving on to the procedure panel.
            generateEntranPaperSource.SafeCancel();
            LifePlayer.SelfPlayer.MoneyModifyEvent(-500);
            CurrentLife.TriggerBehavior(Constant.YearBehavior.EntrancePetConpetition);
            // The pet and contest type travel to the next panel as one KeyValuePair in userData.
            CoreHotFix.UI.Open<PetCompetitionProcedurePanel>(UIEnumOpenMode.TopSwitch, new KeyValuePair<PetData, EnumPetContest>(ChoosePet, ContestType));
            //宠物参赛成就+1
            App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.EnterTimeCourseIPEra, 1);
        }

        void OnChoosePetClick()
        {
            m_ChoosePetWindowUIGroup.Open();
        }
        #endregion

        #region 界面更新
        /// <summary>
        /// Returns at once when pet is already the chosen one, and that includes null while nothing
        /// is chosen. The old camera is recycled and the texts cleared before the new pet is
        /// assigned.
        /// </summary>
        public async UniTask ConfirmPet(PetData pet)
        {
            if (pet == ChoosePet)
            {
                return;
            }
            petModel?.RecycleCamera(EnumPetModelCamera.头像);
            m_OwnerNameTextMeshProUGUI.text = "";
            m_PetNameTextMeshProUGUI.text = "";
            m_PetInfoTextMeshProUGUI.text = "";

            // Assigning through the property runs CheckConfirmBtn, so confirm can become clickable
            // before the model and text have finished loading.
            ChoosePet = pet;
            generateEntranPaperSource.SafeCancel();
            // A fresh token for this pet's typewriter sequence; the previous sequence is cancelled
            // just before.
            generateEntranPaperSource = new CancellationTokenSource();
            var m = await PetModelFactory.GetUIModel(pet);
            petModel = m;
            petModel.Root.gameObject.SetActive(true);
            m_RawRootImage.gameObject.SetActive(true);
            CustomHelper.SetCameraRT(petModel, EnumPetModelCamera.头像, m_RawRawImage);
            // The camera is bound to the RawImage while the model root is active, one frame is
            // awaited, and only then is the root hidden again.
            await UniTask.DelayFrame(1);
            petModel.Root.gameObject.SetActive(false);
            var player = LifePlayer.SelfPlayer;
            // The three lines are typed one after another at 0.05 per character, all under the
            // same token, so one cancel stops the rest.
            await UIComponetHelper.DoTypeWriterEffect(m_OwnerNameTextMeshProUGUI, player.FullName,
                0.05f, true, null, generateEntranPaperSource.Token);
            await UIComponetHelper.DoTypeWriterEffect(m_PetNameTextMeshProUGUI, pet.Name,
                0.05f, true, null, generateEntranPaperSource.Token);
            await UIComponetHelper.DoTypeWriterEffect(m_PetInfoTextMeshProUGUI, pet.GetAgeBreedDesc(),
                0.05f, true, null, generateEntranPaperSource.Token);
        }

        private void OnContestTypeChange()
        {
            CheckConfirmBtn();
        }

        private void OnChoosePetChange()
        {
            CheckConfirmBtn();
        }

        private void CheckConfirmBtn()
        {
            // Both a contest type other than None and a non-null pet are required.
            bool checkBool = ContestType != EnumPetContest.None && ChoosePet != null;
            m_ConfirmButton.interactable = checkBool;
        }
        #endregion

        public override void InstallField()
        {
            base.InstallField();
            // The choose-pet window is a plain sub-group built in code and bound to its child
            // object and to this form.
            m_ChoosePetWindowUIGroup = new ChoosePetWindowUIGroup();

            m_ChoosePetWindowUIGroup.BindGameObject(Transform.Find("ChoosePetWindow").gameObject); m_ChoosePetWindowUIGroup.BindParent(this);


            m_RootRectTransform = (RectTransform)Transform.Find("Root").GetComponent<RectTransform>();


            m_ChoosePetButton = (Button)Transform.Find("Root/Board/Excel/PhotoRoot/ChoosePet").GetComponent<Button>();


            m_RawRootImage = (Image)Transform.Find("Root/Board/Excel/PhotoRoot/RawRoot").GetComponent<Image>();


            m_RawRawImage = (RawImage)Transform.Find("Root/Board/Excel/PhotoRoot/RawRoot/Raw").GetComponent<RawImage>();


            m_OwnerNameTextMeshProUGUI = (TextMeshProUGUI)Transform.Find("Root/Board/Excel/OwnerName").GetComponent<TextMeshProUGUI>();


            m_PetNameTextMeshProUGUI = (TextMeshProUGUI)Transform.Find("Root/Board/Excel/PetName").GetComponent<TextMeshProUGUI>();


            m_PetInfoTextMeshProUGUI = (TextMeshProUGUI)Transform.Find("Root/Board/Excel/PetInfo").GetComponent<TextMeshProUGUI>();


            m_TrainProjToggle = (Toggle)Transform.Find("Root/Board/Excel/ToggleGroup/TrainProj").GetComponent<Toggle>();


            m_BeautyProjToggle = (Toggle)Transform.Find("Root/Board/Excel/ToggleGroup/BeautyProj").GetComponent<Toggle>();


            m_FeeTextMeshProUGUI = (TextMeshProUGUI)Transform.Find("Root/Board/Fee").GetComponent<TextMeshProUGUI>();


            m_ConfirmButton = (Button)Transform.Find("Root/Board/Confirm").GetComponent<Button>();


            m_ReturnButton = (Button)Transform.Find("Root/Return").GetComponent<Button>();

        }
        /// <summary>
        /// Each lifecycle hook forwards to the choose-pet sub-group after the base call, and that
        /// group is released on dispose.
        /// </summary>
        public override void InitSubUIGroup(object userData) { base.InitSubUIGroup(userData); m_ChoosePetWindowUIGroup.OnInit(userData); }
        public override void UpdateSubUIGroup() { base.UpdateSubUIGroup(); m_ChoosePetWindowUIGroup.OnUpdate(); }
        public override void OpenSubUIGroup(object userData) { base.OpenSubUIGroup(userData); m_ChoosePetWindowUIGroup.OnFormOpen(userData); }
        public override void DisposeSubUIGroup() { base.DisposeSubUIGroup(); m_ChoosePetWindowUIGroup.Release(); }
    }
}
