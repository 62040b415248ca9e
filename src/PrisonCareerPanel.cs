/*
 * Shows the current player's prison record on a panel and sends its buttons to activity screens.
 * InstallField looks up each widget by its path in the prefab, and OnInit wires the buttons. Each
 * OnOpen reads LifePlayer.SelfPlayer and its InPrisonData into the player and playerInPrisonData
 * fields. It then fills the labels and progress bar from those fields and fades the panel in while
 * the ID photo loads. Five buttons open PrisonActivityUIForm in TopSwitch mode, each passing a
 * different EnumPrisonActivitiesType, and the return button closes this panel.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeInPrison;
using SecondLife.Helper;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using TMPro;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "PrisonCareerPanel")]
    public class PrisonCareerPanel : UIFormBase
    {
        [SerializeField] private RawImage m_HeadPhotoRawImage;
        [SerializeField] private TextMeshProUGUI m_NameTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_NumTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_CrimeNameTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_SurTimeTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PrisonNameTextMeshProUGUI;
        [SerializeField] private Button m_PrisonOfficeBtnButton;
        [SerializeField] private TextMeshProUGUI m_SurLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_ScoreLabelTextMeshProUGUI;
        [SerializeField] private Image m_ScoreFillImage;
        [SerializeField] private Button m_WorkBtnButton;
        [SerializeField] private Button m_PlayGroundBtnButton;
        [SerializeField] private Button m_MultiMediaClassroomBtnButton;
        [SerializeField] private Button m_PrisonMarketBtnButton;
        [SerializeField] private Button m_ReturnButton;
        
        /// <summary>
        /// Both fields are set again on every OnOpen, so RefreshAllInfo reads the data as it was
        /// when the panel was last opened; they stay null until the first open.
        /// </summary>
        private LifePlayer player;
        private InPrisonData playerInPrisonData;

        public override void InstallField()
        {
            base.InstallField();
            // Transform.Find returns null when a path doesn't match the prefab, and the
            // GetComponent call on it then throws, so renaming or moving a node in the prefab
            // needs the same path change here.
            m_HeadPhotoRawImage = Transform.Find("MainBg/TopBg/HeadPhoto").GetComponent<RawImage>();
			m_NameTextMeshProUGUI = Transform.Find("MainBg/TopBg/Name").GetComponent<TextMeshProUGUI>();
			m_NumTextMeshProUGUI = Transform.Find("MainBg/TopBg/Num").GetComponent<TextMeshProUGUI>();
			m_CrimeNameTextMeshProUGUI = Transform.Find("MainBg/TopBg/CrimeName").GetComponent<TextMeshProUGUI>();
			m_SurTimeTextMeshProUGUI = Transform.Find("MainBg/TopBg/SurTime").GetComponent<TextMeshProUGUI>();
			m_PrisonNameTextMeshProUGUI = Transform.Find("MainBg/TopBg/PrisonName").GetComponent<TextMeshProUGUI>();
			m_PrisonOfficeBtnButton = Transform.Find("MainBg/MidBg/PrisonOfficeBtn").GetComponent<Button>();
			m_SurLabelTextMeshProUGUI = Transform.Find("MainBg/MidBg/SurLabel").GetComponent<TextMeshProUGUI>();
			m_ScoreLabelTextMeshProUGUI = Transform.Find("MainBg/MidBg/ScoreLabel").GetComponent<TextMeshProUGUI>();
			m_ScoreFillImage = Transform.Find("MainBg/MidBg/FillBg/ScoreFill").GetComponent<Image>();
			m_WorkBtnButton = Transform.Find("MainBg/DownBg/WorkBtn").GetComponent<Button>();
			m_PlayGroundBtnButton = Transform.Find("MainBg/DownBg/PlayGroundBtn").GetComponent<Button>();
			m_MultiMediaClassroomBtnButton = Transform.Find("MainBg/DownBg/MultiMediaClassroomBtn").GetComponent<Button>();
			m_PrisonMarketBtnButton = Transform.Find("MainBg/DownBg/PrisonMarketBtn").GetComponent<Button>();
			m_ReturnButton = Transform.Find("MainBg/Return").GetComponent<Button>();
        }

        /// <summary>
        /// These four sub-UI group overrides only forward to the base class.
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

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // BindBtns reads the button fields, so InstallField must have assigned them before
            // this runs.
            BindBtns();
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            player = LifePlayer.SelfPlayer;
            playerInPrisonData = player.InPrisonData;
            // The labels are filled synchronously before the await, so they are already set when
            // the fade begins; only the photo arrives later.
            RefreshAllInfo();
            await UIAnim.ShowFade(GameObject, RefreshPhotoCard());
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
        }

        void RefreshAllInfo()
        {
            m_NameTextMeshProUGUI.text = player.FullName;
            m_NumTextMeshProUGUI.text = $"编号：{playerInPrisonData.CriminalNumber}";
            m_CrimeNameTextMeshProUGUI.text = $"罪名：{playerInPrisonData.Name}";
            m_SurTimeTextMeshProUGUI.text = $"刑期：{playerInPrisonData.Prisonterm}年";
            m_SurLabelTextMeshProUGUI.text = $"剩余刑期：{playerInPrisonData.CurPrisonterm}年";
            // Casting the numerator to float makes the division floating point, so 3 years left of
            // a 10-year term gives a fill amount of 0.3.
            m_ScoreFillImage.fillAmount = (float)(playerInPrisonData.CurPrisonterm) / playerInPrisonData.Prisonterm;
            m_ScoreLabelTextMeshProUGUI.text = $"当前分数：{playerInPrisonData.Score}";
            m_PrisonNameTextMeshProUGUI.text = $"牢房：{playerInPrisonData.CellName}";
        }

        /// <summary>
        /// Fetches the prison-type ID photo through the PhotoHelper resolved with App.Make and
        /// shows it in the head photo image.
        /// </summary>
        async UniTask RefreshPhotoCard()
        {
            var photoHelper = App.Make<PhotoHelper>();
            var icon = await photoHelper.GetIDPhoto(EnumIDPhotoType.PrisonPhoto);
            // The photo arrives after an await, and the panel may have been destroyed by then;
            // Unity's overloaded == reports a destroyed component as null, so this check skips the
            // assignment in that case.
            if (m_HeadPhotoRawImage != null)
            {
                m_HeadPhotoRawImage.texture = icon;
            }
        }

        void BindBtns()
        {
            m_ReturnButton.AddReturnListenerWithAudio(() => { CoreHotFix.UI.Close(this); });
            // The activity buttons differ only in the EnumPrisonActivitiesType passed as user data
            // to PrisonActivityUIForm, so adding an activity takes a new button field, its path in
            // InstallField, and one more call like these.
            m_PrisonOfficeBtnButton.AddListenerWithAudio(() =>
                CoreHotFix.UI.Open<PrisonActivityUIForm>(OpenMode.TopSwitch, EnumPrisonActivitiesType.Office));
            m_PrisonMarketBtnButton.AddListenerWithAudio(() =>
                CoreHotFix.UI.Open<PrisonActivityUIForm>(OpenMode.TopSwitch, EnumPrisonActivitiesType.Mall));
            m_PlayGroundBtnButton.AddListenerWithAudio(() =>
                CoreHotFix.UI.Open<PrisonActivityUIForm>(OpenMode.TopSwitch, EnumPrisonActivitiesType.PlayGround));
            m_WorkBtnButton.AddListenerWithAudio(() =>
                CoreHotFix.UI.Open<PrisonActivityUIForm>(OpenMode.TopSwitch, EnumPrisonActivitiesType.Work));
            m_MultiMediaClassroomBtnButton.AddListenerWithAudio(() =>
                CoreHotFix.UI.Open<PrisonActivityUIForm>(OpenMode.TopSwitch, EnumPrisonActivitiesType.Multimedia));
        }
    }
}
