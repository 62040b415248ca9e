/*
 * Drives the star-career screen for the current player. It fills a profile card and status
 * readouts from the player's star data, and it opens side windows for the year's resources,
 * abilities and company requirements. It also runs a 16-cell board game that settles the year's
 * schedule. OnInit binds the buttons, OnOpen subscribes to change messages and fades in after
 * RefreshBussinessCard, and CheckAutoOpen may then show the requirement window and resume the
 * board. On the board, OpenScheduleWindow runs InitScheduleGame and then StarGame, which picks a
 * power roll, a fixed target or a free choice according to the chosen face effect. Each of these
 * paths moves the piece with MovePiece, stores the landing index in the current life's triggered
 * behaviours, shows that cell's content and redraws the desk, so reopening the panel restores the
 * year's progress.
 */
namespace HotFixUIForm
{
    using CatLib;
    using Cysharp.Threading.Tasks;
    using Cysharp.Threading.Tasks.Triggers;
    using DG.Tweening;
    using Newtonsoft.Json;
    using SecondLife.API;
    using SecondLife.Data;
    using SecondLife.Definition.ConstantVariable;
    using SecondLife.Game.LifeAudio;
    using SecondLife.Game.LifeDatabase;
    using SecondLife.Game.LifeDialog;
    using SecondLife.Game.LifeEvent;
    using SecondLife.Game.LifeStarCareer;
    using SecondLife.Helper;
    using SecondLife.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;
    using System.Threading;
    using TMPro;
    using UIMsg = SecondLife.Definition.ConstantVariable.Constant.UIMsg;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityExtension;
    using Wingjoy.Framework.Runtime.HotFix;
    using Wingjoy.Framework.Runtime.HotFix.UI;
    using Wingjoy.Framework.Runtime.UI;
    using static Wingjoy.Framework.Runtime.CoreMain;
    using HotFixUIForm;

    [UIPrefabName(Name = "StarCareerPanel")]//Name与该脚本的名字对应
    public class StarCareerPanel : UIFormBase
    {
        [SerializeField]
        private RawImage m_HeadPhotoRawImage = default;

        [SerializeField]
        private TextMeshProUGUI m_PlayerNameTextMeshProUGUI = default;

        [SerializeField]
        private TextMeshProUGUI m_CompanyNameTextMeshProUGUI = default;

        [SerializeField]
        private TextMeshProUGUI m_MasterWorkTextMeshProUGUI = default;

        [SerializeField]
        private TextMeshProUGUI m_PhoneNumTextMeshProUGUI = default;        

        [SerializeField]
        private TextMeshProUGUI m_WechatTextMeshProUGUI = default;        

        [SerializeField]
        private TextMeshProUGUI m_EmailTextMeshProUGUI = default;        

        [SerializeField]
        private TextMeshProUGUI m_HeatTextMeshProUGUI = default;        

        [SerializeField]
        private Image m_HeatTagImage = default;

        [SerializeField]
        private RectTransform m_ComprehensionFillRectTransform = default;

        [SerializeField]
        private Image m_ComprehensionFillImage = default;

        [SerializeField]
        private ParticleSystem m_SliderLight_FXParticleSystem = default;

        [SerializeField]
        private TextMeshProUGUI m_SalaryTextMeshProUGUI = default;

        [SerializeField]
        private Button m_HonorButton = default;

        [SerializeField]
        private Image m_HonorRedPointImage = default;

        [SerializeField]
        private TextMeshProUGUI m_HonorNumTextMeshProUGUI = default;

        [SerializeField]
        private Button m_ArrangeResButton = default;

        [SerializeField]
        private TextMeshProUGUI m_ARLabelTextMeshProUGUI = default;

        [SerializeField]
        private Image m_HeatTagMaterialImage = default;

        [SerializeField]
        private Image m_HeatTagMaterial1Image = default;

        [SerializeField]
        private Button m_QuitButton = default;

        [SerializeField]
        private TextMeshProUGUI m_QuitLabelTextMeshProUGUI = default;

        [SerializeField]
        private Button m_AbilityButton = default;

        [SerializeField]
        private Image m_AbilityRedImage = default;

        [SerializeField]
        private Button m_CompanyReqButton = default;

        [SerializeField]
        private Image m_ReqRedImage = default;

        [SerializeField]
        private RectTransform m_DeskRectTransform = default;

        [SerializeField]
        private TextMeshProUGUI m_TimeArrangeTextMeshProUGUI = default;

        [SerializeField]
        private Button m_ExplainButton = default;

        [SerializeField]
        private TextMeshProUGUI m_StarWeightDescTextMeshProUGUI = default;

        [SerializeField]
        private Image m_FaceImage = default;

        [SerializeField]
        private Button m_FaceButton = default;

        [SerializeField]
        private Image m_ScheduleImage = default;

        [SerializeField]
        private Button m_ScheduleButton = default;

        [SerializeField]
        private RectTransform m_ScheduleResultRectTransform = default;

        [SerializeField]
        private Image m_ScResultIconImage = default;

        [SerializeField]
        private TextMeshProUGUI m_ScResultFirstTextMeshProUGUI = default;

        [SerializeField]
        private TextMeshProUGUI m_ScResultSecondTextMeshProUGUI = default;

        [SerializeField]
        private Button m_ReturnButton = default;

        [SerializeField]
        private Image m_ResArrangeWindowImage = default;

        [SerializeField]
        private TextMeshProUGUI m_SecTitleTextMeshProUGUI = default;

        [SerializeField]
        private TextMeshProUGUI m_AfterTitleTextMeshProUGUI = default;

        [SerializeField]
        private RectTransform m_ItemRootRectTransform = default;

        [SerializeField]
        private Button m_CloseResArrangeButton = default;

        [SerializeField]
        private Button m_ResArrangePrefabButton = default;

        [SerializeField]
        private Image m_AbilityWindowImage = default;

        [SerializeField]
        private RectTransform m_ReqRootRectTransform = default;

        [SerializeField]
        private Button m_CloseAbilityButton = default;

        [SerializeField]
        private TextMeshProUGUI m_AbTextPrefabTextMeshProUGUI = default;

        [SerializeField]
        private RectTransform m_MemeryRectTransform = default;

        [SerializeField]
        private TextMeshProUGUI m_CurRenSheTitleTextMeshProUGUI = default;

        [SerializeField]
        private Image m_CompanyReqWindowImage = default;

        [SerializeField]
        private TextMeshProUGUI m_ReqTitleTextMeshProUGUI = default;

        [SerializeField]
        private TextMeshProUGUI m_GroupTitleTextMeshProUGUI = default;

        [SerializeField]
        private RectTransform m_ReqRectTransform = default;

        [SerializeField]
        private TextMeshProUGUI m_ReqContentTextMeshProUGUI = default;

        [SerializeField]
        private TextMeshProUGUI m_ReqLimitTextMeshProUGUI = default;

        [SerializeField]
        private TextMeshProUGUI m_FineDescTextMeshProUGUI = default;

        [SerializeField]
        private Button m_CloseCompanyReqButton = default;

        [SerializeField]
        private Image m_ScheduleWindowImage = default;

        [SerializeField]
        private RectTransform m_BtnsRectTransform = default;

        [SerializeField]
        private Button m_TelevisionButton = default;

        [SerializeField]
        private Button m_CompanyButton = default;

        [SerializeField]
        private Button m_SpokeButton = default;

        [SerializeField]
        private Button m_DangerButton = default;

        [SerializeField]
        private Button m_PracticeButton = default;

        [SerializeField]
        private Button m_ChanceButton = default;

        [SerializeField]
        private Button m_RecordRoomButton = default;

        [SerializeField]
        private Button m_Danger1Button = default;

        [SerializeField]
        private Button m_StageButton = default;

        [SerializeField]
        private Button m_MoviePlaceButton = default;

        [SerializeField]
        private Button m_ProGuideButton = default;

        [SerializeField]
        private Button m_Chance1Button = default;

        [SerializeField]
        private Button m_NightPartyButton = default;

        [SerializeField]
        private TextMeshProUGUI m_RECTextMeshProUGUI = default;

        [SerializeField]
        private TextMeshProUGUI m_CompanyTextMeshProUGUI = default;

        [SerializeField]
        private RectTransform m_TagRootRectTransform = default;

        [SerializeField]
        private TextMeshProUGUI m_FaceLabelTextMeshProUGUI = default;

        [SerializeField]
        private RectTransform m_PowerBottomRectTransform = default;

        [SerializeField]
        private RectTransform m_PowerFillRectTransform = default;

        [SerializeField]
        private Image m_TrrigerImage = default;

        [SerializeField]
        private Button m_TrrigerButton = default;

        [SerializeField]
        private TextMeshProUGUI m_MoveTextMeshProUGUI = default;

        [SerializeField]
        private Image m_PieceImage = default;

        [SerializeField]
        private Animator m_PieceAnimator = default;

        [SerializeField]
        private ParticleSystem m_GridLight_FXParticleSystem = default;

        [SerializeField]
        private RectTransform m_PathTagRectTransform = default;

        [SerializeField]
        private Button m_CloseScheduleButton = default;

        #region 字段

        /// <summary>
        /// Board cells in walk order, rebuilt by InitGrdis before any index lookup. The first
        /// constructor argument equals the list position, 0 to 15, so piece indices wrap with
        /// modulo 16 and a cell's Number can be used directly as an index into this list.
        /// </summary>
        private List<GridData> grids;

        /// <summary>
        /// Current piece cell, 0 to 15. It is loaded from the player's stored PieceIndex when the
        /// board opens and written back through StarPieceUpdate after every move.
        /// </summary>
        private int pieceIdx = 0;

        /// <summary>
        /// Token for the free-choice walk. TouchGrid cancels and replaces it on each pick, and
        /// StopAllAsync cancels it when the board is closed.
        /// </summary>
        private CancellationTokenSource customPointSource;

        /// <summary>
        /// Token for the forced walk to the company-required place. It is replaced on every run and
        /// cancelled by StopAllAsync.
        /// </summary>
        private CancellationTokenSource FollowCompanyReqSource;

        /// <summary>
        /// Token for the press-and-release power roll and the walk that follows it. Cancelling it
        /// ends both the pointer waits and the piece animation.
        /// </summary>
        private CancellationTokenSource powerProcedureSource;

        public static Action<int> CustomIDCallback;

        /// <summary>
        /// Token for the oscillating power bar only. PowerProcedure cancels it on release so the
        /// fill stops at its current width.
        /// </summary>
        private CancellationTokenSource rollPowerSource;

        #endregion
        /// <summary>
        /// Binds every serialized reference by its child path under the panel root. The paths must
        /// match the prefab hierarchy: if a node is renamed or moved, Find returns null and the
        /// chained GetComponent throws, so the panel fails during setup.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            this.m_HeadPhotoRawImage = Transform.Find("BusinessCard/HeadPhoto").GetComponent<RawImage>();
            this.m_PlayerNameTextMeshProUGUI = Transform.Find("BusinessCard/PlayerName").GetComponent<TextMeshProUGUI>();
            this.m_CompanyNameTextMeshProUGUI = Transform.Find("BusinessCard/CompanyName").GetComponent<TextMeshProUGUI>();
            this.m_MasterWorkTextMeshProUGUI = Transform.Find("BusinessCard/MasterWork").GetComponent<TextMeshProUGUI>();
            this.m_PhoneNumTextMeshProUGUI = Transform.Find("BusinessCard/PhoneNum").GetComponent<TextMeshProUGUI>();
            this.m_WechatTextMeshProUGUI = Transform.Find("BusinessCard/Wechat").GetComponent<TextMeshProUGUI>();
            this.m_EmailTextMeshProUGUI = Transform.Find("BusinessCard/Email").GetComponent<TextMeshProUGUI>();
            this.m_HeatTextMeshProUGUI = Transform.Find("Info/Heat").GetComponent<TextMeshProUGUI>();
            this.m_HeatTagImage = Transform.Find("Info/HeatTag").GetComponent<Image>();
            this.m_ComprehensionFillRectTransform = Transform.Find("Info/FillBg/ComprehensionFill").GetComponent<RectTransform>();
            this.m_ComprehensionFillImage = Transform.Find("Info/FillBg/ComprehensionFill").GetComponent<Image>();
            this.m_SliderLight_FXParticleSystem = Transform.Find("Info/FillBg/SliderLight_FX").GetComponent<ParticleSystem>();
            this.m_SalaryTextMeshProUGUI = Transform.Find("Info/Salary").GetComponent<TextMeshProUGUI>();
            this.m_HonorButton = Transform.Find("Info/Honor").GetComponent<Button>();
            this.m_HonorRedPointImage = Transform.Find("Info/Honor/HonorRedPoint").GetComponent<Image>();
            this.m_HonorNumTextMeshProUGUI = Transform.Find("Info/Honor/HonorRedPoint/HonorNum").GetComponent<TextMeshProUGUI>();
            this.m_ArrangeResButton = Transform.Find("Info/ArrangeRes").GetComponent<Button>();
            this.m_ARLabelTextMeshProUGUI = Transform.Find("Info/ArrangeRes/ARLabel").GetComponent<TextMeshProUGUI>();
            this.m_HeatTagMaterialImage = Transform.Find("Info/HeatTag_FX/HeatTagMaterial").GetComponent<Image>();
            this.m_HeatTagMaterial1Image = Transform.Find("Info/HeatTag_FX/HeatTagMaterial1").GetComponent<Image>();
            this.m_QuitButton = Transform.Find("BtnArea/Quit").GetComponent<Button>();
            this.m_QuitLabelTextMeshProUGUI = Transform.Find("BtnArea/Quit/QuitLabel").GetComponent<TextMeshProUGUI>();
            this.m_AbilityButton = Transform.Find("BtnArea/Ability").GetComponent<Button>();
            this.m_AbilityRedImage = Transform.Find("BtnArea/Ability/AbilityRed").GetComponent<Image>();
            this.m_CompanyReqButton = Transform.Find("BtnArea/CompanyReq").GetComponent<Button>();
            this.m_ReqRedImage = Transform.Find("BtnArea/CompanyReq/ReqRed").GetComponent<Image>();
            this.m_DeskRectTransform = Transform.Find("Desk").GetComponent<RectTransform>();
            this.m_TimeArrangeTextMeshProUGUI = Transform.Find("Desk/TimeArrange").GetComponent<TextMeshProUGUI>();
            this.m_ExplainButton = Transform.Find("Desk/TimeArrange/Explain").GetComponent<Button>();
            this.m_StarWeightDescTextMeshProUGUI = Transform.Find("Desk/StarWeightDesc").GetComponent<TextMeshProUGUI>();
            this.m_FaceImage = Transform.Find("Desk/Face").GetComponent<Image>();
            this.m_FaceButton = Transform.Find("Desk/Face").GetComponent<Button>();
            this.m_ScheduleImage = Transform.Find("Desk/Schedule").GetComponent<Image>();
            this.m_ScheduleButton = Transform.Find("Desk/Schedule").GetComponent<Button>();
            this.m_ScheduleResultRectTransform = Transform.Find("Desk/ScheduleResult").GetComponent<RectTransform>();
            this.m_ScResultIconImage = Transform.Find("Desk/ScheduleResult/ScResultIcon").GetComponent<Image>();
            this.m_ScResultFirstTextMeshProUGUI = Transform.Find("Desk/ScheduleResult/ScResultFirst").GetComponent<TextMeshProUGUI>();
            this.m_ScResultSecondTextMeshProUGUI = Transform.Find("Desk/ScheduleResult/ScResultSecond").GetComponent<TextMeshProUGUI>();
            this.m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
            this.m_ResArrangeWindowImage = Transform.Find("ResArrangeWindow").GetComponent<Image>();
            this.m_SecTitleTextMeshProUGUI = Transform.Find("ResArrangeWindow/Title/SecTitle").GetComponent<TextMeshProUGUI>();
            this.m_AfterTitleTextMeshProUGUI = Transform.Find("ResArrangeWindow/AfterRoot/AfterTitle").GetComponent<TextMeshProUGUI>();
            this.m_ItemRootRectTransform = Transform.Find("ResArrangeWindow/ItemRoot").GetComponent<RectTransform>();
            this.m_CloseResArrangeButton = Transform.Find("ResArrangeWindow/CloseResArrange").GetComponent<Button>();
            this.m_ResArrangePrefabButton = Transform.Find("ResArrangeWindow/temp/ResArrangePrefab").GetComponent<Button>();
            this.m_AbilityWindowImage = Transform.Find("AbilityWindow").GetComponent<Image>();
            this.m_ReqRootRectTransform = Transform.Find("AbilityWindow/ReqRoot").GetComponent<RectTransform>();
            this.m_CloseAbilityButton = Transform.Find("AbilityWindow/CloseAbility").GetComponent<Button>();
            this.m_AbTextPrefabTextMeshProUGUI = Transform.Find("AbilityWindow/temp/AbTextPrefab").GetComponent<TextMeshProUGUI>();
            this.m_CurRenSheTitleTextMeshProUGUI = Transform.Find("AbilityWindow/temp/CurRenSheTitle").GetComponent<TextMeshProUGUI>();
            this.m_CompanyReqWindowImage = Transform.Find("CompanyReqWindow").GetComponent<Image>();
            this.m_ReqTitleTextMeshProUGUI = Transform.Find("CompanyReqWindow/AfterRoot/ReqTitle").GetComponent<TextMeshProUGUI>();
            this.m_GroupTitleTextMeshProUGUI = Transform.Find("CompanyReqWindow/ReqRoot/GroupTitle").GetComponent<TextMeshProUGUI>();
            this.m_ReqRectTransform = Transform.Find("CompanyReqWindow/ReqRoot/Req").GetComponent<RectTransform>();
            this.m_ReqContentTextMeshProUGUI = Transform.Find("CompanyReqWindow/ReqRoot/Req/ReqContent").GetComponent<TextMeshProUGUI>();
            this.m_ReqLimitTextMeshProUGUI = Transform.Find("CompanyReqWindow/ReqRoot/ReqLimit").GetComponent<TextMeshProUGUI>();
            this.m_FineDescTextMeshProUGUI = Transform.Find("CompanyReqWindow/ReqRoot/FineDesc").GetComponent<TextMeshProUGUI>();
            this.m_CloseCompanyReqButton = Transform.Find("CompanyReqWindow/CloseCompanyReq").GetComponent<Button>();
            this.m_ScheduleWindowImage = Transform.Find("ScheduleWindow").GetComponent<Image>();
            this.m_BtnsRectTransform = Transform.Find("ScheduleWindow/Board/Btns").GetComponent<RectTransform>();
            this.m_TelevisionButton = Transform.Find("ScheduleWindow/Board/Btns/Television").GetComponent<Button>();
            this.m_CompanyButton = Transform.Find("ScheduleWindow/Board/Btns/Company").GetComponent<Button>();
            this.m_SpokeButton = Transform.Find("ScheduleWindow/Board/Btns/Spoke").GetComponent<Button>();
            this.m_DangerButton = Transform.Find("ScheduleWindow/Board/Btns/Danger").GetComponent<Button>();
            this.m_PracticeButton = Transform.Find("ScheduleWindow/Board/Btns/Practice").GetComponent<Button>();
            this.m_ChanceButton = Transform.Find("ScheduleWindow/Board/Btns/Chance").GetComponent<Button>();
            this.m_RecordRoomButton = Transform.Find("ScheduleWindow/Board/Btns/RecordRoom").GetComponent<Button>();
            this.m_Danger1Button = Transform.Find("ScheduleWindow/Board/Btns/Danger1").GetComponent<Button>();
            this.m_StageButton = Transform.Find("ScheduleWindow/Board/Btns/Stage").GetComponent<Button>();
            this.m_MoviePlaceButton = Transform.Find("ScheduleWindow/Board/Btns/MoviePlace").GetComponent<Button>();
            this.m_ProGuideButton = Transform.Find("ScheduleWindow/Board/Btns/ProGuide").GetComponent<Button>();
            this.m_Chance1Button = Transform.Find("ScheduleWindow/Board/Btns/Chance1").GetComponent<Button>();
            this.m_NightPartyButton = Transform.Find("ScheduleWindow/Board/Btns/NightParty").GetComponent<Button>();
            this.m_RECTextMeshProUGUI = Transform.Find("ScheduleWindow/Board/Labels/REC").GetComponent<TextMeshProUGUI>();
            this.m_CompanyTextMeshProUGUI = Transform.Find("ScheduleWindow/Board/Labels/Company").GetComponent<TextMeshProUGUI>();
            this.m_TagRootRectTransform = Transform.Find("ScheduleWindow/Board/TagRoot").GetComponent<RectTransform>();
            this.m_FaceLabelTextMeshProUGUI = Transform.Find("ScheduleWindow/Board/Effect/FaceLabel").GetComponent<TextMeshProUGUI>();
            this.m_PowerBottomRectTransform = Transform.Find("ScheduleWindow/Board/PowerBottom").GetComponent<RectTransform>();
            this.m_PowerFillRectTransform = Transform.Find("ScheduleWindow/Board/PowerBottom/PowerFill").GetComponent<RectTransform>();
            this.m_TrrigerImage = Transform.Find("ScheduleWindow/Board/Trriger").GetComponent<Image>();
            this.m_TrrigerButton = Transform.Find("ScheduleWindow/Board/Trriger").GetComponent<Button>();
            this.m_MoveTextMeshProUGUI = Transform.Find("ScheduleWindow/Board/Mid/Move").GetComponent<TextMeshProUGUI>();
            this.m_PieceImage = Transform.Find("ScheduleWindow/Board/Piece").GetComponent<Image>();
            this.m_PieceAnimator = Transform.Find("ScheduleWindow/Board/Piece").GetComponent<Animator>();
            this.m_GridLight_FXParticleSystem = Transform.Find("ScheduleWindow/Board/Piece/GridLight_FX").GetComponent<ParticleSystem>();
            this.m_PathTagRectTransform = Transform.Find("ScheduleWindow/temp/PathTag").GetComponent<RectTransform>();
            this.m_CloseScheduleButton = Transform.Find("ScheduleWindow/CloseSchedule").GetComponent<Button>();
        }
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
        //界面初始化
        public override void OnInit(object userData)
        {
            // Buttons are bound here, once per panel instance, rather than on each open. BindBtns
            // still clears listeners before adding them, so a repeated call does not stack
            // handlers.
            base.OnInit(userData);
            BindBtns();
        }
        

        /// <summary>
        /// 界面被打开时的回调方法
        /// </summary>
        /// <param name="userData"></param>
        public override async void OnOpen(object userData)
        {            
            // Listeners are added before the card is drawn, so a value change during the fade
            // still refreshes the readout. RemoveUIMsg in OnClose must build the same keys, which
            // embed the player ID; otherwise these handlers stay attached after the panel closes.
            RegisterUIMsg();
            base.OnOpen(userData);
            // Cleared so a move caption left from a previous visit is not shown before a new roll.
            m_MoveTextMeshProUGUI.text = string.Empty;
            // The fade awaits the whole card refresh, including the ID photo load. Auto-opened
            // windows and the resource red dot are handled only after that.
            await UIAnim.ShowFade(this.GameObject, RefreshBussinessCard());            
            CheckAutoOpen().Forget();
            RefreshResCardPoint();
        }
        public override void OnClose(object userData, Action closeComplete) 
        {
            RemoveUIMsg();
            base.OnClose(userData, closeComplete);
        }
        #region UIMsg
        private void RegisterUIMsg()
        {
            // The weight, heat and salary message names are format strings filled with the self
            // player's ID, so only this player's changes reach the panel. The master-work message
            // uses one shared name.
            CustomHelper.LifeEventDispatcherRegiter(string.Format(UIMsg.StarWeightChangeFormat, LifePlayer.SelfPlayer.ID), OnStarWeightChanged);
            CustomHelper.LifeEventDispatcherRegiter(UIMsg.MasterWorkChange, OnMasterWorkChanged);
            CustomHelper.LifeEventDispatcherRegiter(string.Format(UIMsg.StarHeatChangeFormat,LifePlayer.SelfPlayer.ID), OnStarHeatChanged);
            CustomHelper.LifeEventDispatcherRegiter(string.Format(UIMsg.StarSalaryChangeFormat,LifePlayer.SelfPlayer.ID), OnSalaryChanged);
        }
        private void RemoveUIMsg()
        {
            CustomHelper.LifeEventRemoveListener(string.Format(UIMsg.StarWeightChangeFormat, LifePlayer.SelfPlayer.ID), OnStarWeightChanged);
            CustomHelper.LifeEventRemoveListener(UIMsg.MasterWorkChange, OnMasterWorkChanged);
            CustomHelper.LifeEventRemoveListener(string.Format(UIMsg.StarHeatChangeFormat, LifePlayer.SelfPlayer.ID), OnStarHeatChanged);
            CustomHelper.LifeEventRemoveListener(string.Format(UIMsg.StarSalaryChangeFormat, LifePlayer.SelfPlayer.ID), OnSalaryChanged);
        }
        private void OnStarWeightChanged(object sender, EventArgs args)
        {
            RefreshStarWeight();
        }
        private void OnMasterWorkChanged(object sender, EventArgs args)
        {
            RefreshMasterWork();
        }
        private void OnStarHeatChanged(object sender, EventArgs args)
        {
            RefreshHeat();
        }
        private void OnSalaryChanged(object sender, EventArgs args)
        {
            RefreshSalary();
        }
        #endregion

        /// <summary>
        /// Types a move caption for the number of cells walked. Callers pass (new - old + 16) % 16,
        /// which is 0 when the piece ends on its starting cell after a full lap, for example when
        /// the free choice picks the current cell. The 0 is therefore shown as 16. The text is set
        /// first and then replayed by the typewriter effect.
        /// </summary>
        private async UniTask UpdateMoveText(int moveStep)
        {
            if(moveStep == 0)
            {
                moveStep = 16;
            }
            m_MoveTextMeshProUGUI.text = string.Format("前进{0}步",moveStep);
            await UIComponetHelper.DoTypeWriterEffect(m_MoveTextMeshProUGUI, string.Format("前进{0}步", moveStep));
        }
        /// <summary>
        /// Event-handler adapter that redraws the desk area when invoked with the standard sender
        /// and args pair.
        /// </summary>
        private void RefreshDeskEvent(object sender, EventArgs args)
        {
            RefreshAllDesk();
        }
        #region Refresh
        /// <summary>
        /// Fills the card in this order: name, company line, contact lines, every readout through
        /// the Refresh methods, and finally the ID photo. The photo is awaited last, so all text is
        /// set before the texture arrives. Without a contract, the company line becomes the
        /// player's own studio title. With a contract, None gets the trainee suffix, and Normal,
        /// First and Key share the artist suffix.
        /// </summary>
        private async UniTask RefreshBussinessCard()
        {
            LifePlayer selfPlayer = LifePlayer.SelfPlayer;
            m_PlayerNameTextMeshProUGUI.text = selfPlayer.FullName;
            var conTract = selfPlayer.StarCore.Contract;
            if (conTract != null)
            {
                var title = conTract.CompanyName + "签约";
                switch (conTract.ContractLv)
                {
                    case EnumContractLv.None:
                        title += "练习生"; break;
                    case EnumContractLv.Normal:
                    case EnumContractLv.First:
                    case EnumContractLv.Key:
                        title += "艺人"; break;
                    default:
                        // An enum value not listed above only logs, and the title keeps the bare
                        // company prefix.
                        DebugDev.LogError("拓展枚举"); break;
                }
                m_CompanyNameTextMeshProUGUI.text = title;
            }
            else
            {
                m_CompanyNameTextMeshProUGUI.text = selfPlayer.FullName + "工作室";
            }
            var businessCard = selfPlayer.StarCore.BusinessCard;
            m_PhoneNumTextMeshProUGUI.text = "手机：" + businessCard.PhoneNumber;            
            m_WechatTextMeshProUGUI.text = "钜信：" + businessCard.JuXinNumber;            
            m_EmailTextMeshProUGUI.text = "邮箱：" + businessCard.MailAddress;            
            RefreshMasterWork();
            RefreshHeat();
            RefreshSalary();
            RefreshQuitLabel();
            RefreshARLabel();
            RefreshCompanyReq();
            RefreshStarWeight();   
            RefreshAllDesk();            
            // The photo is requested through the CatLib container at its custom ID-photo type. The
            // result is assigned only if the image reference is still present after the await.
            Texture2D idPhotoTexture = await CatLib.App.Make<PhotoHelper>().GetIDPhoto(EnumIDPhotoType.Custom);
            if (m_HeadPhotoRawImage != null)
            {
                m_HeadPhotoRawImage.texture = idPhotoTexture;
            }            
        }
        private void RefreshMasterWork()
        {
            m_MasterWorkTextMeshProUGUI.text = "代表作：" + LifePlayer.SelfPlayer.StarCore.GetCurMasterWorkDesc();
        }      
        /// <summary>
        /// 刷新热度展示
        /// </summary>
        private void RefreshHeat()
        {
            // Skips all heat drawing when the player has no star core, leaving the previous values
            // on screen.
            var core = LifePlayer.SelfPlayer.StarCore;
            if (core != null)
            {
                var curHeat = core.Heat.Value;
                m_HeatTextMeshProUGUI.text = string.Format("当前热度：{0}({1})", core.GetHeatLvDesc(), core.Heat.Value);
                m_ComprehensionFillImage.color = CalHeaColor(core.StarHeatLv);
                // The bar's full width of 262 stands for 1500 heat, and the rate is clamped to 0
                // through 1. Heat 750 gives a rate of 0.5 and a width of 131; heat 2000 stops at
                // 262; a negative value gives 0.
                var rate = Mathf.Clamp((float)curHeat / 1500, 0, 1);
                m_ComprehensionFillRectTransform.sizeDelta = new Vector2(rate * 262, 17);
                // The sprite name ends with the heat level's integer value, so the icon atlas
                // needs one fire sprite for each level.
                m_HeatTagImage.sprite = DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("IconAtlas").GetSprite(string.Format("Img_ProStars_Fire{0}", (int)core.StarHeatLv));
                // The flame overlay takes the fire variant of the tint, which does not depend on
                // the level.
                m_HeatTagMaterialImage.color = CalHeaColor(core.StarHeatLv,true);
            }
        }
        private void RefreshSalary()
        {
            var core = LifePlayer.SelfPlayer.StarCore;
            if (core != null)
            {
                // The salary goes through the shared money formatter so it matches amounts shown
                // on other screens.
                m_SalaryTextMeshProUGUI.text = "当前薪资：" +CustomHelper.MoneyFormat(core.Salary);
            }
        }
        private void RefreshQuitLabel()
        {
            var core = LifePlayer.SelfPlayer.StarCore;
            // The caption is the job-seeking label for freelancers and the resignation label
            // otherwise. OnQuitClick uses the same test to decide what a click does.
            m_QuitLabelTextMeshProUGUI.text = core.StarState == EnumStarState.Freelancer ? "找工作" : "辞职";
        }
        private void RefreshARLabel()
        {
            // Mirrors the key choice in RefreshResCardPoint: freelancers see the team arrangement
            // label, and others see the company resources label.
            m_ARLabelTextMeshProUGUI.text = LifePlayer.SelfPlayer.StarCore.StarState == EnumStarState.Freelancer ? "团队安排" : "公司资源";
        }
        private void RefreshCompanyReq()
        {
            var core = LifePlayer.SelfPlayer.StarCore;
            // The requirement button is clickable only while a contract exists. Its listener is
            // cleared and re-added on each refresh, so it holds a single OpenCompanyReqWindow
            // handler.
            m_CompanyReqButton.interactable = core.Contract != null;
            if(core.Contract != null)
            {
                m_CompanyReqButton.onClick.RemoveAllListeners();
                m_CompanyReqButton.onClick.AddListener(OpenCompanyReqWindow);
            }
        }
        private void RefreshStarWeight()
        {
            // Shows the raw star-weight value. It is redrawn through the weight-change message,
            // and after a face effect is chosen the value can change.
            m_StarWeightDescTextMeshProUGUI.text = string.Format("当前咖力：{0}", LifePlayer.SelfPlayer.StarCore.StarWeight.Value);
        }
        private void RefreshAllDesk()
        {
            // The desk is reset to its short height on every call and grows only when the year's
            // schedule has a result, so calling this again after a year ends shrinks it back.
            m_DeskRectTransform.sizeDelta = new Vector2(949, 419);
            if (Life.CurrentLife.IsBehaviorTriggered(Constant.LocStr.ScheduleYearKey))
            {
                // After ScheduleYearKey is triggered, the face and schedule buttons are hidden and
                // the stored result is shown instead: an icon and two lines of text.
                m_DeskRectTransform.sizeDelta = new Vector2(949, 560);
                m_ScheduleResultRectTransform.gameObject.SetActive(true);
                m_FaceButton.gameObject.SetActive(false);
                m_ScheduleButton.gameObject.SetActive(false);
                // The behaviour's user data is expected to be a JSON string of ScheduleData. A
                // null result leaves the previous icon and texts in place.
                var scheduleData = JsonConvert.DeserializeObject<ScheduleData>((string)Life.CurrentLife.GetTriggerBehaviorUserData(Constant.LocStr.ScheduleYearKey));
                if(scheduleData != null)
                {
                    m_ScResultIconImage.sprite = scheduleData.GetSceneSp();
                    m_ScResultFirstTextMeshProUGUI.text = scheduleData.FirstContent;
                    m_ScResultSecondTextMeshProUGUI.text = scheduleData.SecondContent;
                }                
            }
            else
            {
                // Three separate signals can mark the desk as finished: a face effect chosen this
                // year, a recorded landing index, or pending place data from ConfirmPlaceData.
                bool faceAuto = LifePlayer.SelfPlayer.StarCore.WeightFace != null;
                bool hadScheduleFinish = HadScheculeID();
                bool confirmLocation = ConfirmPlaceData.Check();
                m_FaceButton.gameObject.SetActive(true);
                m_ScheduleButton.gameObject.SetActive(true);
                m_ScheduleResultRectTransform.gameObject.SetActive(false);
                {
                    // The face button counts as done on any of the three signals. Once done it
                    // shows the chosen sprite and stops reacting.
                    var state = faceAuto || hadScheduleFinish || confirmLocation;
                    m_FaceImage.sprite = DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("IconAtlas").GetSprite(state ? "Img_FaceChoosed" : "Img_FaceToChoose");
                    m_FaceImage.SetNativeSize();
                    m_FaceButton.enabled = !state;
                }
                {
                    // The schedule button counts as done only on a recorded landing or pending
                    // place data. A chosen face alone leaves it open, because choosing a face then
                    // opens the board to roll.
                    var state = hadScheduleFinish || confirmLocation;
                    m_ScheduleImage.sprite = DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("IconAtlas").GetSprite(state ? "Img_ProStars_ThingFinish2" : "Img_ProStars_Thing2");
                    m_ScheduleImage.SetNativeSize();
                    m_ScheduleButton.enabled = !state;
                }
            }            
        }

        private void RefreshResCardPoint()
        {
            bool isFree = LifePlayer.SelfPlayer.StarCore.StarState == EnumStarState.Freelancer;
            // The key is "Star_YearArrangeData" for freelancers and "Star_YearResData" otherwise,
            // the same string that OpenResArrangeWindow builds.
            var keyStr = "Star_Year" + (isFree ? "Arrange" : "Res") + "Data";
            // The dot shows while nothing is stored under the key, which is before this year's
            // options have been drawn.
            bool reddot = Life.CurrentLife.GetTriggerBehaviorUserData(keyStr) == null;
            m_ArrangeResButton.transform.Find("Point").gameObject.SetActive(reddot);
        }
        #endregion
        #region 资源安排和能力
        /// <summary>
        /// Draws the year's options once per key and stores them as JSON, or restores the stored
        /// set, so reopening the window shows the same options and the same selection. The only
        /// other redraw is the ad refresh in LoadResArrange. The employee text reads the contract's
        /// company name, so the employee state requires a contract here.
        /// </summary>
        private void OpenResArrangeWindow()
        {
            var lifePlayer = LifePlayer.SelfPlayer;
            var starCore = lifePlayer.StarCore;
            bool isFree = starCore.StarState == EnumStarState.Freelancer;
            m_SecTitleTextMeshProUGUI.text = isFree ? "团队安排" : "公司资源";
            m_AfterTitleTextMeshProUGUI.text = isFree ? "团队成员为你提供了如下事项建议，可选择其中一项执行" : "根据你的近期价值，" + starCore.Contract.CompanyName + "为你提供如下可选资源";
            var starCareerDatabase = DatabaseSet.GetDatabase<StarCareerDatabase>();
            YearCompanyResData data;
            var keyStr = "Star_Year" + (isFree ? "Arrange" : "Res") + "Data";
            var process = Life.CurrentLife.GetTriggerBehaviorUserData(keyStr);
            if (process == null)
            {
                data = starCareerDatabase.DrawResArrange(lifePlayer);
                // Stores the set right after it is drawn. A second click that reaches this point
                // therefore finds the data and deserializes it instead of drawing again.
                Life.CurrentLife.TriggerBehavior(keyStr, JsonConvert.SerializeObject(data));
            }
            else
            {
                data = JsonConvert.DeserializeObject<YearCompanyResData>((string)process);
            }
            LoadResArrange(data, keyStr);
            m_ResArrangeWindowImage.gameObject.SetActive(true);
        }
        /// <summary>
        /// Rebuilds the option list from scratch, so it can be called again after a choice or a
        /// refresh. Once any option is chosen, every item is disabled, the red dot clears, and the
        /// item whose Guid matches ChooseGuid shows either the finish sign or the fail sign
        /// depending on isSuccess.
        /// </summary>
        private void LoadResArrange(YearCompanyResData yearData,string keyStr)
        {
            // Removes clones from a previous build before cloning again, so repeated loads do not
            // duplicate entries.
            CustomHelper.ClearChilds(m_ItemRootRectTransform);
            bool hadSelected = yearData.HadChoosed();
            m_ArrangeResButton.transform.Find("Point").gameObject.SetActive(!hadSelected);
            foreach (var data in yearData.ResArranges)
            {
                // Each option is a clone of the hidden template button placed under the item root.
                // The template itself stays in the temp node.
                var item = UnityEngine.Object.Instantiate(m_ResArrangePrefabButton, m_ItemRootRectTransform);
                item.interactable = !hadSelected;
                item.transform.Find("Title").GetComponent<TextMeshProUGUI>().text = data.Name;
                item.transform.Find("Content").GetComponent<TextMeshProUGUI>().text = data.Desc;
                item.transform.Find("RateLabel").GetComponent<TextMeshProUGUI>().text = data.GetCostDesc();
                if (data.Guid == yearData.ChooseGuid)
                {
                    if (yearData.isSuccess)
                    {
                        item.transform.Find("FinishSign").gameObject.SetActive(true);
                    }
                    else
                    {
                        item.transform.Find("FailSign").gameObject.SetActive(true);
                    }
                }                
                if (!hadSelected)
                {
                    item.onClick.RemoveAllListeners();
                    // A click hands the option and key to yearData.Choose, flips the ad flag and
                    // rebuilds in the chosen state. Each choice toggles the flag: it is set after
                    // one choice, cleared after the next and set again after the one after that.
                    item.onClick.AddListener(() => {
                        yearData.Choose(data, keyStr);
                        if (Life.CurrentLife.IsBehaviorTriggered("ShowLoadResArrangeAd"))
                        {
                            Life.CurrentLife.ClearTirggerBehavior("ShowLoadResArrangeAd");
                        }
                        else
                        {
                            Life.CurrentLife.TriggerBehavior("ShowLoadResArrangeAd");
                        }
                        LoadResArrange(yearData, keyStr);
                    });
                }
            }
            // The ad refresh entry is added only while the ad flag is set and the refresh flag is
            // not. Taking the refresh sets the refresh flag, so the entry stays hidden afterwards
            // while that flag remains set.
            if (Life.CurrentLife.IsBehaviorTriggered("ShowLoadResArrangeAd") && !Life.CurrentLife.IsBehaviorTriggered("RefreshShowLoadResArrangeAd"))
            {
                // The refresh entry is cloned from a sibling of the template button, so the prefab
                // must keep an AdRefreshBenefit node next to it.
                UnityEngine.Object.Instantiate(m_ResArrangePrefabButton.transform.parent.Find("AdRefreshBenefit").gameObject, m_ItemRootRectTransform).GetComponent<Button>()
                    .AddListenerWithAudio(
                        () =>
                        {
                            DialogFactory.Dialog()
                                .SetTitle("刷新项目")
                                .AddText("是否刷新项目资源？")
                                .AddAdOption(Constant.LocStr.OK,"刷新明星项目资源",() => { 
                                    // State and key are recomputed inside the callback, and the
                                    // new draw overwrites the stored set, so the list is rebuilt
                                    // unchosen with fresh options.
                                    var isFree = LifePlayer.SelfPlayer.StarCore.StarState == EnumStarState.Freelancer;
                                    var starCareerDatabase = DatabaseSet.GetDatabase<StarCareerDatabase>();
                                    YearCompanyResData data;
                                    var keyStr = "Star_Year" + (isFree ? "Arrange" : "Res") + "Data";
                                    data = starCareerDatabase.DrawResArrange(LifePlayer.SelfPlayer);
                                    Life.CurrentLife.TriggerBehavior(keyStr, JsonConvert.SerializeObject(data));
                                    Life.CurrentLife.TriggerBehavior("RefreshShowLoadResArrangeAd");
                                    LoadResArrange(data, keyStr); 
                                })
                                .AddOption(Constant.LocStr.Cancel, null)
                                .Show(
                                priorityType: EnumDialogPriorityType.Two);
                        });
            }            
        }
        #region 能力
        private void OpenAbilityWindow()
        {
            // Each entry of infos is one ability's lines. Entry i fills the label group
            // AbilityLable{i}, so the prefab needs one group for every entry returned.
            var infos = LifePlayer.SelfPlayer.StarCore.GetAllAbilityDescs();
            var rootTransform = m_ReqRootRectTransform.Find("ReqRootBg");
            //设置4个能力描述文本框
            for (int i = 0; i < infos.Count; i++)
            {
                for (int j = 0; j < infos[i].Count; j++)
                {
                    if (j == 0)
                    {
                        rootTransform.Find($"AbilityLable{i}/Lable0").GetComponent<TextMeshProUGUI>().text = infos[i][j];
                    }
                    else if (j == 1)
                    {
                        rootTransform.Find($"AbilityLable{i}/Lable1").GetComponent<TextMeshProUGUI>().text = (infos[i][j] + "\n");
                    }
                    else
                    {
                        TextMeshProUGUI lable = rootTransform.Find($"AbilityLable{i}/Lable1").GetComponent<TextMeshProUGUI>();
                        lable.text += infos[i][j];
                    }
                }
            }
            //设置代表作记忆文本框
            var memory = m_ReqRootRectTransform.Find("Memery/MemDesc").GetComponent<TextMeshProUGUI>();
            // The memory line is rebuilt from the star core on every open, so it reflects the
            // current master work.
            memory.text = "当前代表作记忆度---" + LifePlayer.SelfPlayer.StarCore.GetMaterWorkMemoryDesc();
            m_AbilityWindowImage.gameObject.SetActive(true);
        }
        #endregion
        #endregion

        #region 公司要求
        /// <summary>
        /// Runs after the fade. An employee with a requirement that has not yet been auto-shown
        /// sees it first, and the method waits until that window is closed. Only then does it
        /// resume the board: a recorded landing index reopens that cell's content, and otherwise
        /// pending place data is shown. The first test reads the contract without a null check, so
        /// the Employee state requires a contract.
        /// </summary>
        private async UniTask CheckAutoOpen()
        {
            var core = LifePlayer.SelfPlayer.StarCore;
            if(core.StarState == EnumStarState.Employee && core.Contract.CompanyReq != null && core.Contract.CompanyReq.HadAutoShow == false)
            {
                LifePlayer.ShowComReq(LifePlayer.SelfPlayer);                
                OpenCompanyReqWindow();
                //阻塞内容
                await UniTask.WaitUntil(() => m_CompanyReqWindowImage.gameObject.activeSelf == false);
            }
            //如果是今年日程有内容，那么自动触发窗口
            if (HadScheculeID())
            {
                // The recorded-index case takes priority, so pending place data is shown only when
                // no landing has been recorded this year.
                DebugDev.LogError("自动显示地点内容");
                AutoShowScheduleChoose().Forget();
            }
            else
            {
                if (ConfirmPlaceData.Check())
                {
                    DebugDev.LogError("显示明确地点数据");
                    AutoShowPlaceData().Forget();
                }                
            }
        }
        private async UniTask AutoShowScheduleChoose()
        {
            // Grids are rebuilt here because the board may not have been opened since the panel
            // was created. The stored index is present because the caller checked HadScheculeID
            // first.
            InitGrdis();
            var nowGrid = grids[GetRecordScheduleIdx()];
            nowGrid.ShowPlaceThing();
            // The desk is redrawn only after the cell reports Done, so the result panel appears
            // once the cell's content has finished.
            await UniTask.WaitUntil(() => nowGrid.Done);
            RefreshAllDesk();
        }
        private async UniTask AutoShowPlaceData()
        {            
            // The desk is redrawn after the place data has been shown, so its state catches up
            // with the year's result.
            await ConfirmPlaceData.Show();
            RefreshAllDesk();
        }
        #endregion





        #region 点击后弹出窗口
        private void BindBtns()
        {
            // Return is bound through the audio helper together with the panel object. It closes
            // this panel through the hot-fix UI manager.
            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this);
            },this.GameObject);
            //辞退
            m_QuitButton.onClick.RemoveAllListeners();
            // Every handler below is bound after RemoveAllListeners, so rebinding replaces
            // handlers rather than adding to them.
            m_QuitButton.onClick.AddListener(OnQuitClick);
            m_ArrangeResButton.onClick.RemoveAllListeners();
            m_ArrangeResButton.onClick.AddListener(OpenResArrangeWindow);
            m_AbilityButton.onClick.RemoveAllListeners();
            m_AbilityButton.onClick.AddListener(OpenAbilityWindow);
            m_CloseResArrangeButton.onClick.RemoveAllListeners();
            m_CloseResArrangeButton.onClick.AddListener(()=> {
                m_ResArrangeWindowImage.gameObject.SetActive(false);
            });
            m_CloseAbilityButton.onClick.RemoveAllListeners();
            m_CloseAbilityButton.onClick.AddListener(() => {
                m_AbilityWindowImage.gameObject.SetActive(false);
            });
            m_CloseCompanyReqButton.onClick.RemoveAllListeners();
            m_CloseCompanyReqButton.onClick.AddListener(() => {
                m_CompanyReqWindowImage.gameObject.SetActive(false);
            });
            
            m_FaceButton.onClick.RemoveAllListeners();
            m_FaceButton.onClick.AddListener(OnFaceClick);
            m_ScheduleButton.onClick.RemoveAllListeners();
            m_ScheduleButton.onClick.AddListener(OpenScheduleWindow);
            m_CloseScheduleButton.onClick.RemoveAllListeners();
            // Closing the board cancels every running board task before hiding it, so no roll, bar
            // or walk continues on an invisible window.
            m_CloseScheduleButton.onClick.AddListener(() => {
                StopAllAsync();
                m_ScheduleWindowImage.gameObject.SetActive(false);                
            });
            m_ExplainButton.onClick.RemoveAllListeners();
            m_ExplainButton.onClick.AddListener(() => {
                // Shows a static explanation dialog with fixed rich text. It is not tied to the
                // player's data.
                DialogFactory.Dialog()
                .SetTitle("明星功能介绍")
                .AddStarInfo("#1、明星的晋升和薪资水平完全依靠<b>热度</b>。\n" +
                "#2、明星<b>可以脱离公司独立存在</b>，但会失去薪资和部分功能\n" +
                "#3、<b>声誉</b>是明星最重要的属性之一<b>且会受到道德属性的影响</b>，当声誉小于等于20时，热度上限会被修改至300，即最高也只能当三线明星。\n" +
                "#4、明星的<b>工作日程</b>是一个不稳定的掷骰系统，通过力度大致决定点数，并在“娱乐圈”中决定今年的工作内容。\n" +
                "#5、可以消耗<b>咖力</b>在<b>咖位牌面</b>中选择一个效果，以此在工作日程中获得更稳定的掷骰结果或自己选择内容。\n" +
                "#6、歌唱能力、舞蹈能力、表演能力和综艺能力是重要的<b>明星工作能力</b>，他们决定你在各种订单中的成功率、品质、角色和收益\n" +
                "#7、其中歌唱能力、舞蹈能力、表演能力三者共享同一个<b>能力上限</b>，初始上限为150，可以通过各种方式提升。\n" +
                "#8、<b>魅力、年龄、道德以及其他属性</b>也会影响你作为明星在各个情况、阶段的收益。需要提前做好生涯规划，明确自己的擅长点。", null)
                .AddOption(Constant.LocStr.ISee, null)
                .Show(priorityType: EnumDialogPriorityType.Two);
            });

        }
        //辞退
        private void OnQuitClick()
        {
            // A freelancer is sent to the company-picking panel and nothing else happens. An
            // employee gets a confirmation dialog whose text gains an extra result line when
            // CalTerminationFund is above zero. Confirming terminates the contract through
            // LifePlayer and closes this panel.
            var core = LifePlayer.SelfPlayer.StarCore;
            string title = core.StarState == EnumStarState.Freelancer ? "找工作" : "辞职";
            DebugDev.LogError(title);
            if (core.StarState == EnumStarState.Freelancer)
            {
                CoreHotFix.UI.Open<TalentMarketChooseCompanyPanel>(OpenMode.TopSwitch);
                return;
            }
            long cost = core.CalTerminationFund();
            DialogFactory.Dialog()
                            .SetTitle("辞职")
                            .AddText((cost > 0 ? Loc.GS("[StarCareerPanel.RescindResult]") : "") + Loc.GS("[StarCareerPanel.RescindSure]"))
                            .AddOption("确定", () =>
                            {
                                LifePlayer.StarTermination(LifePlayer.SelfPlayer);
                                CoreHotFix.UI.Close(this);
                            })
                            .AddOption(Constant.LocStr.LetMeThink, null)
                            .Show();
        }


        #region 公司要求
        private void OpenCompanyReqWindow()
        {
            // Reads the contract without a null check, so this relies on RefreshCompanyReq
            // enabling the button only when a contract exists. Without a requirement, a notice
            // dialog is shown instead of the window.
            var lifePlayer = LifePlayer.SelfPlayer;
            var contract = lifePlayer.StarCore.Contract;
            CompanyReq req = contract.CompanyReq;
            if(req == null)
            {
                DialogFactory.Dialog(EnumDialogType.System)
                    .SetTitle("公司要求")
                    .AddText(Loc.GS("[StarCareerPanel.NoCmpRequirement]"))
                    .Show();
                return;
            }
            m_ReqTitleTextMeshProUGUI.text = GetConractTitleDesc() + lifePlayer.FullName +"，"+ contract.CompanyName + "要求你在近期完成如下安排";
            m_GroupTitleTextMeshProUGUI.text = req.GroupName;
            m_ReqContentTextMeshProUGUI.text = req.ReqDesc;
            m_ReqLimitTextMeshProUGUI.text = req.GetLimitDesc();
            string fineStr = req.GetFineDesc();
            // The fine section is hidden when GetFineDesc returns null or empty. Its text is still
            // assigned, which has no visible effect while it is hidden.
            m_FineDescTextMeshProUGUI.gameObject.SetActive(!string.IsNullOrEmpty(fineStr));
            m_FineDescTextMeshProUGUI.text = "罚款\n" + fineStr;
            m_CompanyReqWindowImage.gameObject.SetActive(true);
        }
        private string GetConractTitleDesc()
        {
            // Key contracts get a distinct top-tier title here, while the card in
            // RefreshBussinessCard groups Normal, First and Key together. An unlisted level logs
            // and falls back to the trainee title.
            switch (LifePlayer.SelfPlayer.StarCore.Contract.ContractLv)
            {
                case EnumContractLv.None:                    
                    return "练习生";
                case EnumContractLv.Normal:
                case EnumContractLv.First:
                    return "艺人";
                case EnumContractLv.Key:
                    return "一线艺人";
                default: DebugDev.LogError("拓展枚举"); return "练习生";
            }
        }
        #endregion


        #region 咖位牌面
        private void RefreshFaceState()
        {
            // Uses the same sprite and enable rule as the face branch of RefreshAllDesk but
            // without the place-data check. It is called right after an effect is chosen.
            bool state = LifePlayer.SelfPlayer.StarCore.WeightFace != null || HadScheculeID();
            m_FaceImage.sprite = DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("IconAtlas").GetSprite(state ? "Img_FaceChoosed" : "Img_FaceToChoose");
            m_FaceImage.SetNativeSize();
            m_FaceButton.enabled = !state;
        }
        private void OnFaceClick()
        {
            //执行效果
            if (LifePlayer.SelfPlayer.StarCore.WeightFace != null)
            {
                DialogFactory.Dialog(EnumDialogType.System)
                    .SetTitle("大牌效果")
                    .AddText(Loc.GS("[StarCareerPanel.SelectedDapaiResult]"),false,true)
                    .Show();
                return;
            }
            var dialog = DialogFactory.Dialog()
                    .SetTitle("大牌效果")
                    .AddText("大牌效果需要消耗咖力，每年仅可选择其中一个执行一次");
            // Casts each integer 1 to 6 to an effect and offers only those with a non-empty label.
            // The company-requirement effect therefore drops out when there is no contract
            // requirement or its place has no description.
            for(int i = 1; i <= 6; i++)
            {
                EnumFaceEffect effct = (EnumFaceEffect)i;
                string label = GetFaceEffBtnDesc(effct);
                if (!string.IsNullOrEmpty(label))
                {
                    dialog.AddOption(label, () => {
                        // The cost is checked again when the option is tapped, not only when the
                        // label is built. The choice goes through when the weight covers the cost
                        // or when CustomHelper.DebugClose is false.
                        var cost = GetStarWeightCost(effct);
                        if(LifePlayer.SelfPlayer.StarCore.StarWeight.Value >= cost || CustomHelper.DebugClose == false)
                        {
                            LifePlayer.ChooseFaceEffect(LifePlayer.SelfPlayer, effct);
                            DebugDev.LogError("选择=>" + label + "  自动前往日程界面");
                            // After recording the effect, the board opens at once with that effect
                            // applied, and the face button is then switched to its chosen state.
                            OpenScheduleWindow();
                            RefreshFaceState();
                        }
                        else
                        {
                            DialogFactory.Dialog(EnumDialogType.System)
                            .SetTitle("大牌效果")
                            .AddText(Loc.GS("[StarCareerPanel.CaLiNotEnough]"),false,true)
                            .Show();
                        }                        
                    });
                }
            }
            dialog.AddOption(Constant.LocStr.LetMeThink, null)
                .Show(EnumDialogPriorityType.Two);
        }
        #endregion
        #region 今年工作日程
        private void OpenScheduleWindow()
        {            
            // The board state is reset before StarGame reads the face effect, and the window is
            // shown only after both have run.
            InitScheduleGame();
            //日程游戏
            StarGame();
            m_ScheduleWindowImage.gameObject.SetActive(true);
        }
        private void InitScheduleGame()
        {
            // Clears path tags left by a previous run, then rebuilds the cells, hides every
            // interactive board part and the piece, and places the piece again.
            CustomHelper.ClearChilds(m_TagRootRectTransform);
            InitGrdis();
            var core = LifePlayer.SelfPlayer.StarCore;
            // An employee reads the contract's company name without a null check. Any other state
            // shows the player's own studio title.
            m_CompanyTextMeshProUGUI.text = core.StarState == EnumStarState.Employee ? core.Contract.CompanyName : (LifePlayer.SelfPlayer.FullName + "工作室");
            //初始化力度进度条隐藏
            m_PowerBottomRectTransform.gameObject.SetActive(false);
            m_TrrigerButton.interactable = false;
            m_TrrigerButton.gameObject.SetActive(false);
            m_TrrigerButton.onClick.RemoveAllListeners();
            m_BtnsRectTransform.gameObject.SetActive(false);
            m_PieceImage.gameObject.SetActive(false);
            //初始化棋子位置
            pieceIdx = core.PieceIndex;
            // Called without a token source, so MovePiece places the piece instantly at its stored
            // cell and records nothing.
            MovePiece(pieceIdx, pieceIdx).Forget();
        }
        private void InitGrdis()
        {
            //工作日程的所有地块
            grids = new List<GridData>();
            //公司区
            grids.Add(new GridData(0, 0, 0));
            // Each entry's first argument is its list position. The other two arguments change by
            // one step between consecutive entries, including from entry 15 back to entry 0, so
            // stepping with (i + 1) % 16 visits the cells in order around a closed ring.
            grids.Add(new GridData(1, 0, 1));
            grids.Add(new GridData(2, 0, 2));
            grids.Add(new GridData(3, 0, 3));
            grids.Add(new GridData(4, 0, 4));
            grids.Add(new GridData(5, 0, 5));
            //机会区
            grids.Add(new GridData(6, 1, 5));
            grids.Add(new GridData(7, 2, 5));
            grids.Add(new GridData(8, 3, 5));
            grids.Add(new GridData(9, 3, 4));

            grids.Add(new GridData(10, 3, 3));
            grids.Add(new GridData(11, 3, 2));
            grids.Add(new GridData(12, 3, 1));
            grids.Add(new GridData(13, 3, 0));
            //悬赏区
            grids.Add(new GridData(14, 2, 0));
            grids.Add(new GridData(15, 1, 0));
        }
        /// <summary>
        /// 明星工作游戏
        /// </summary>
        private void StarGame()
        {
            // The face effect sets the roll modifiers: RailCar -2, Foot +3, Car +5, and Van throws
            // two dice. AutoToCompanyReq and Custom leave the power path and return. Null and
            // unlisted values log and return, which leaves the board with nothing interactive.
            // With no face chosen, the power path runs with no modifier and one die.
            var core = LifePlayer.SelfPlayer.StarCore;
            var face = core.WeightFace;
            int pointEffect = 0;
            int throwTime = 1;
            m_FaceLabelTextMeshProUGUI.text = "未选择牌面";
            if (face != null)
            {
                m_FaceLabelTextMeshProUGUI.text = "当前牌面效果："+GetFaceEffectDesc(face.FaceEffect);
                switch (face.FaceEffect)
                {
                    case EnumFaceEffect.Null:
                        DebugDev.LogError("类型未知");return;
                    case EnumFaceEffect.AutoToCompanyReq:
                        { //将棋子显示出来
                            m_PieceImage.gameObject.SetActive(true);
                            //自动放到计划表位置
                            var place = core.Contract.CompanyReq.SchedulePlace;
                            // The target place comes from the contract's requirement, so this
                            // effect requires both a contract and a requirement to be present.
                            this.FollowCompanyReqProcedure(place).Forget();
                        }
                        return;
                    case EnumFaceEffect.RailCar:
                        pointEffect = -2;
                        break;
                    case EnumFaceEffect.Foot:
                        pointEffect = 3;
                        break;
                    case EnumFaceEffect.Car:
                        pointEffect = 5;
                        break;
                    case EnumFaceEffect.Van:
                        throwTime = 2;
                        break;
                    case EnumFaceEffect.Custom:                        
                        {
                            this.CustomPointPorcedure();
                        }
                        return;
                    default: DebugDev.LogError("拓展枚举");return;                           
                }
            }
            ///开始力度控制
            ///没有大牌走下面的流程
            {
                // Power path: the piece, power bar and trigger are shown and enabled.
                // PowerProcedure then waits for the player to press the trigger.
                m_PieceImage.gameObject.SetActive(true);
                //1.显示量角值
                m_PowerBottomRectTransform.gameObject.SetActive(true);
                //2.可控制触发键
                m_TrrigerButton.interactable = true;
                m_TrrigerButton.gameObject.SetActive(true);
                m_TrrigerButton.onClick.RemoveAllListeners();
                this.PowerProcedure(pointEffect, throwTime).Forget();                
                m_CloseScheduleButton.gameObject.SetActive(true);
            }
        }
        private void StopAllAsync()
        {
            // The null-conditional calls skip sources that were never created, so closing the
            // board before any procedure has started does nothing here.
            powerProcedureSource?.SafeCancel();
            rollPowerSource?.SafeCancel();
            FollowCompanyReqSource?.SafeCancel();
            customPointSource?.SafeCancel();
        }
        private void CustomPointPorcedure()
        {
            DebugDev.LogError("进入自主选择流程");
            //展示日程表
            m_BtnsRectTransform.gameObject.SetActive(true);
            // Shows the place buttons, each bound to one place. The second VarietyShow and the
            // second Sreach buttons pass 2 to select the second cell with that place.
            m_PieceImage.gameObject.SetActive(true);
            SetGridBtn(m_TelevisionButton, EnumSchedulePlace.City);
            SetGridBtn(m_CompanyButton, EnumSchedulePlace.HomeField);
            SetGridBtn(m_SpokeButton, EnumSchedulePlace.CustomBigScreen);
            SetGridBtn(m_DangerButton, EnumSchedulePlace.VarietyShow);
            SetGridBtn(m_Danger1Button, EnumSchedulePlace.VarietyShow,2);
            SetGridBtn(m_PracticeButton, EnumSchedulePlace.RehearsalRoom);
            SetGridBtn(m_ChanceButton, EnumSchedulePlace.Sreach);
            SetGridBtn(m_Chance1Button, EnumSchedulePlace.Sreach,2);
            SetGridBtn(m_RecordRoomButton, EnumSchedulePlace.RecordingStudio);
            SetGridBtn(m_StageButton, EnumSchedulePlace.TourStage);
            SetGridBtn(m_MoviePlaceButton, EnumSchedulePlace.MovieScreen);
            SetGridBtn(m_ProGuideButton, EnumSchedulePlace.ProGuide);
            SetGridBtn(m_NightPartyButton, EnumSchedulePlace.NightVenue);
        }
        private void SetGridBtn(Button btn,EnumSchedulePlace place,int idx = 1)
        {
            // Clears earlier handlers so each board opening binds only one handler per button.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => {
                TouchGrid(place,idx).Forget();
            });
        }        
        private async UniTask TouchGrid(EnumSchedulePlace place, int idx)
        {            
            //按下按钮后隐藏按钮
            m_BtnsRectTransform.gameObject.SetActive(false);
            GridData target = null;
            // Keeps the idx-th cell, in list order, whose Place equals place. With idx 2, the
            // first match only lowers the counter and the second match is chosen.
            foreach(var g in grids)
            {
                //找到目标地点且为指定
                if(g.Place == place)
                {
                    idx--;
                    if(idx == 0)
                    {
                        target = g;
                    }
                }
            }
            
            // The piece walks forward from its current cell to the chosen cell. Picking the
            // current cell means a full lap, and the caption shows 16.
            var preIdx = pieceIdx;
            pieceIdx = target.Number;
            // The new index is saved before the walk starts, so closing the board during the walk
            // still keeps the move.
            LifePlayer.StarPieceUpdate(LifePlayer.SelfPlayer, pieceIdx);
            await UpdateMoveText((pieceIdx - preIdx+16)%16);
            // The previous walk's token is cancelled and a fresh one is made. Closing the board
            // cancels it, which stops this walk with a cancellation.
            customPointSource?.SafeCancel();
            customPointSource = new CancellationTokenSource();
            //下面开始播放动画            
            await MovePiece(preIdx, pieceIdx, customPointSource);
            //显示击中的文字面板
            target.ShowPlaceThing();
            // The window closes and the desk redraws only after the cell reports Done.
            await UniTask.WaitUntil(() => target.Done);
            m_ScheduleWindowImage.gameObject.SetActive(false);
            RefreshAllDesk();
        }
        private async UniTask FollowCompanyReqProcedure(EnumSchedulePlace place)
        {
            // The close button stays hidden for the whole forced move, so the move can only be
            // interrupted from outside, and it is shown again at the end.
            m_CloseScheduleButton.gameObject.SetActive(false);
            FollowCompanyReqSource?.SafeCancel();
            FollowCompanyReqSource = new CancellationTokenSource();
            DebugDev.LogError("自动移动到" + place.GetLabelTextName());
            GridData target = null;
            //从当前位置向后找，找到的第一个目标点位
            int idx = (pieceIdx+1)%16;
            // The search starts one cell past the piece and wraps, so the nearest matching cell
            // ahead wins. If only the current cell matches, it is found after 16 steps, which
            // makes a full lap.
            while (true)
            {
                if (grids[idx].Place == place)
                {
                    target = grids[idx];
                    break;
                }
                idx = (idx + 1) % 16;
            }
            var preIndex = pieceIdx;
            pieceIdx = target.Number;
            LifePlayer.StarPieceUpdate(LifePlayer.SelfPlayer, pieceIdx);
            await UpdateMoveText((pieceIdx - preIndex + 16) % 16);
            //下面开始播放动画
            await MovePiece(preIndex, pieceIdx,FollowCompanyReqSource);
            DebugDev.LogError("棋子移动完成");
            //显示击中的文字面板
            target.ShowPlaceThing();
            await UniTask.WaitUntil(() => target.Done);
            m_ScheduleWindowImage.gameObject.SetActive(false);
            RefreshAllDesk();
            m_CloseScheduleButton.gameObject.SetActive(true);
        }
        private async UniTask PowerProcedure(int pointEffect,int throwTime)
        {
            DebugDev.LogError("进入力度流程");
            // The fill starts at zero width for every roll. The score is read later from the width
            // at the moment of release.
            m_PowerFillRectTransform.sizeDelta = new Vector2(0, 16);
            powerProcedureSource?.SafeCancel();
            powerProcedureSource = new CancellationTokenSource();
            // Both pointer waits use the power token, so closing the board before a press or
            // release ends the procedure there.
            await m_TrrigerButton.GetAsyncPointerDownTrigger().OnPointerDownAsync(powerProcedureSource.Token);
            DebugDev.LogError("按下");
            // The bar starts moving on press and runs in its own task while this method waits for
            // the release.
            RollPower().Forget();
            await m_TrrigerButton.GetAsyncPointerUpTrigger().OnPointerUpAsync(powerProcedureSource.Token);
            // Stopping the roll leaves the fill at its width on release. The close button and
            // trigger are then turned off, so the roll cannot be repeated in this opening.
            rollPowerSource?.SafeCancel();
            m_CloseScheduleButton.gameObject.SetActive(false);
            m_TrrigerButton.interactable = false;
            // The score is the fill width as a percentage of 360, floored. A fill at 180 gives 50,
            // and a full bar gives 100.
            int width = Mathf.FloorToInt((m_PowerFillRectTransform.sizeDelta.x / 360) * 100);
            DebugDev.LogError($"分数：{width}");
            int point = CalDicePoint(width, throwTime);
            // The modifier is added after the dice, and a total at or below zero becomes 1. For
            // example, RailCar with a roll of 1 gives -1, which is raised to 1, so the piece moves
            // at least one cell.
            point += pointEffect;
            if(point <= 0)
            {
                point = 1;
            }
            var preIdx = pieceIdx;
            pieceIdx += point;
            // Wraps on the 16-cell ring. From cell 14 with 5 points, 19 % 16 gives cell 3, and the
            // caption shows (3 - 14 + 16) % 16 = 5.
            pieceIdx = pieceIdx % 16;
            LifePlayer.StarPieceUpdate(LifePlayer.SelfPlayer, pieceIdx);
            DebugDev.LogError($"向前移动{pieceIdx}步");
            await UpdateMoveText((pieceIdx - preIdx + 16) % 16);
            //下面开始播放动画
            await MovePiece(preIdx, pieceIdx, powerProcedureSource);
            DebugDev.LogError("棋子移动完成");
            //显示击中的文字面板
            var nowGrid = grids[pieceIdx];
            // The cell the piece landed on shows its content, and the window closes once that
            // content is done.
            nowGrid.ShowPlaceThing();
            await UniTask.WaitUntil(() => nowGrid.Done);
            m_ScheduleWindowImage.gameObject.SetActive(false);
            RefreshAllDesk();
        }
        private async UniTask RollPower()
        {
            // Cancels any earlier roll before starting, so only one bar animation drives the fill.
            rollPowerSource?.SafeCancel();
            rollPowerSource = new CancellationTokenSource();
            // One cycle takes 1.2 seconds: 0.5 seconds filling to 360, a 100 ms pause, 0.5 seconds
            // emptying to 0, and another 100 ms pause. It repeats until rollPowerSource is
            // cancelled, and cancellation ends whichever await is running.
            while (rollPowerSource.CheckRuning())
            {
                await m_PowerFillRectTransform.DOSizeDelta(new Vector2(360,16),0.5f).SetEase(Ease.Linear).WithCancellation(rollPowerSource.Token);
                await UniTask.Delay(100,default,PlayerLoopTiming.Update,rollPowerSource.Token);
                await m_PowerFillRectTransform.DOSizeDelta(new Vector2(0, 16), 0.5f).SetEase(Ease.Linear).WithCancellation(rollPowerSource.Token);
                await UniTask.Delay(100,default,PlayerLoopTiming.Update,rollPowerSource.Token);
            }
        }
        private async UniTask MovePiece(int startIndex,int targetIndex,CancellationTokenSource source = null)
        {
            // Without a source, the piece jumps straight to the target cell and no landing index
            // is recorded. InitScheduleGame uses this to restore the position.
            if(source == null)
            {                
                m_PieceImage.rectTransform.anchoredPosition = grids[targetIndex].CalTagPos();
                return;
            }
            DebugDev.LogError("记录日程索引");
            // The landing is recorded before the animation, so closing the panel during the walk
            // still lets CheckAutoOpen reopen that cell later.
            RecordScheduleIdx(targetIndex);
            bool firstAnim = false;
            // Hops start one cell past the start and wrap at 16. When start equals target, the
            // piece makes 16 hops, a full lap, before stopping.
            int idx = (startIndex + 1) % 16;
            while (true)
            {
                // After cancellation, the walk stops here with a cancellation instead of animating
                // further.
                if (!source.CheckRuning())
                {
                    throw new OperationCanceledException();
                }
                if (source.CheckRuning())
                {
                    // Every hop after the first triggers the piece animator and waits 100 ms
                    // before the 0.5 second move, so the first hop starts without a pause.
                    if (firstAnim)
                    {
                        m_PieceAnimator.SetTrigger("Trigger");
                        await UniTask.Delay(100);
                    }
                    firstAnim = true;
                    await m_PieceImage.rectTransform.DOAnchorPos(grids[idx].CalTagPos(), 0.5f).WithCancellation(source.Token);
                    // The cell light is hidden and paused after each hop and restarted from time
                    // zero only on the target. It plays for 0.8 seconds before the loop ends.
                    m_GridLight_FXParticleSystem.gameObject.SetActive(false);
                    m_GridLight_FXParticleSystem.Pause();
                    if (idx == targetIndex)
                    {                        
                        m_GridLight_FXParticleSystem.gameObject.SetActive(true);
                        m_GridLight_FXParticleSystem.Simulate(0);
                        m_GridLight_FXParticleSystem.Play();
                        await UniTask.Delay(System.TimeSpan.FromSeconds(0.8));
                        m_GridLight_FXParticleSystem.gameObject.SetActive(false);
                        break;
                    }
                }
                idx = (idx + 1) % 16;                
            }
        }

        /// <summary>
        /// 用于二次进入该界面直接显示明星事项用
        /// </summary>
        /// <param name="idx"></param>
        private void RecordScheduleIdx(int idx)
        {
            // Stored as a string under the schedule-index behaviour. GetRecordScheduleIdx parses
            // it back, and HadScheculeID treats its presence as a finished landing.
            Life.CurrentLife.TriggerBehavior(Constant.LocStr.ScheduleIdx, idx.ToString());
        }
        private int GetRecordScheduleIdx()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(Constant.LocStr.ScheduleIdx))
            {
                // Assumes the stored value is an integer string written by RecordScheduleIdx.
                return int.Parse((string)Life.CurrentLife.GetTriggerBehaviorUserData(Constant.LocStr.ScheduleIdx));
            }
            // -1 means no landing has been recorded. Callers check HadScheculeID first, because -1
            // is not a cell index.
            return -1;
        }
        private bool HadScheculeID()
        {
            return Life.CurrentLife.IsBehaviorTriggered(Constant.LocStr.ScheduleIdx);
        }
        int CalDicePoint(int p, int throwTime)
        {            
            // Builds a list in which each die value appears a number of times given by a quadratic
            // in the score p (0 to 100), then takes one element from it with
            // CustomHelper.GetRandomElement. The number of copies sets each value's share of the
            // list.
            List<int> pointIn1 = new List<int>();
            if(throwTime==1)
            {
                //1和6是8.3%--100%
                //2和5是12.5%--100%
                //3和4是画钟形线50%
                for (int i = 0; i < Mathf.CeilToInt(0.006f * Mathf.Pow(p - 91.7f, 2) + 9.6f); i++)
                {
                    // Single die counts for 1 through 6: at p=50 they are 21, 36, 60, 60, 36, 21,
                    // out of 234 in total. At p=100 they are 11, 31, 30, 30, 61, 61, and at p=0
                    // they are 61, 61, 30, 30, 31, 11. A low score favours small values and a high
                    // score favours large ones.
                    pointIn1.Add(1);
                }
                for (int i = 0; i < Mathf.CeilToInt(0.004f * Mathf.Pow(p - 87.5f, 2) + 29.4f); i++)
                {
                    pointIn1.Add(2);
                }
                // This count is at its smallest at the ends of the range, -0.012 × 2500 + 60 = 30
                // at p=0 or p=100, so it never falls below zero inside the range. It peaks at 60
                // when p=50.
                for (int i = 0; i < Mathf.CeilToInt(-0.012f * Mathf.Pow(p - 50.0f, 2) + 60.0f); i++)
                {
                    pointIn1.Add(3);
                    pointIn1.Add(4);
                }
                for (int i = 0; i < Mathf.CeilToInt(0.004f * Mathf.Pow(p - 12.5f, 2) + 29.4f); i++)
                {
                    pointIn1.Add(5);
                }
                for (int i = 0; i < Mathf.CeilToInt(0.006f * Mathf.Pow(p - 8.3f, 2) + 9.6f); i++)
                {
                    pointIn1.Add(6);
                }
            }
            else
            {
                // With two dice, the same five curves are spread over 2; 3 and 4; 5 to 9; 10 and
                // 11; and 12. At p=50 the list holds 21 + 72 + 300 + 72 + 21 = 486 entries.
                for (int i = 0; i < Mathf.CeilToInt(0.006f * Mathf.Pow(p - 91.7f, 2) + 9.6f); i++)
                {
                    pointIn1.Add(2);
                }
                for (int i = 0; i < Mathf.CeilToInt(0.004f * Mathf.Pow(p - 87.5f, 2) + 29.4f); i++)
                {
                    pointIn1.Add(3);
                    pointIn1.Add(4);
                }
                for (int i = 0; i < Mathf.CeilToInt(-0.012f * Mathf.Pow(p - 50.0f, 2) + 60.0f); i++)
                {
                    pointIn1.Add(5);
                    pointIn1.Add(6);
                    pointIn1.Add(7);
                    pointIn1.Add(8);
                    pointIn1.Add(9);
                }
                for (int i = 0; i < Mathf.CeilToInt(0.004f * Mathf.Pow(p - 12.5f, 2) + 29.4f); i++)
                {
                    pointIn1.Add(10);
                    pointIn1.Add(11);
                }
                for (int i = 0; i < Mathf.CeilToInt(0.006f * Mathf.Pow(p - 8.3f, 2) + 9.6f); i++)
                {
                    pointIn1.Add(12);
                }
            }            
            var cly = CustomHelper.GetRandomElement(pointIn1, isBaseH: true);
            return cly;
        }

        Color CalHeaColor(EnumStarHeat starHeat,bool isFire = false)
        {
            // HeatZero and HeatOne share one tint, HeathTwo keeps the default, and unlisted levels
            // log and use the default.
            string color = "#FFFFFF";
            switch (starHeat)
            {
                case EnumStarHeat.HeatZero:
                case EnumStarHeat.HeatOne:
                    color = "#C3C3C3";
                    break;
                case EnumStarHeat.HeatThree:
                    color = "#FFFD96";
                    break;
                case EnumStarHeat.HeatFour:
                    color = "#FFAE51";
                    break;
                case EnumStarHeat.HeatFive:
                    color = "#FA4C43";
                    break;
                case EnumStarHeat.HeatSix:
                    color = "#FF009C";
                    break;
                case EnumStarHeat.HeathTwo:
                    break;
                default:
                    DebugDev.LogError("拓展枚举");
                    break;
            }
            // The level's tint is parsed before the fire check but is not used when isFire is
            // true. In that case the fixed flame tint is returned whatever the level.
            ColorUtility.TryParseHtmlString(color, out var co);
            if (isFire)
            {
                ColorUtility.TryParseHtmlString("#F988FF", out var coF);
                return coF;
            }
            return co;
        }
        /// <summary>
        /// 获得咖位牌面的按钮描述
        /// </summary>
        /// <param name="faceEffect"></param>
        /// <returns></returns>
        string GetFaceEffBtnDesc(EnumFaceEffect faceEffect)
        {
            // Appends the cost to the effect label. When the current weight is below the cost, the
            // cost is wrapped in a red rich-text tag. An empty description stays empty, which
            // makes OnFaceClick skip the option.
            var str = GetFaceEffectDesc(faceEffect);
            if (string.IsNullOrEmpty(str) == false)
            {
                int cost = GetStarWeightCost(faceEffect);
                if (LifePlayer.SelfPlayer.StarCore.StarWeight.Value >= cost)
                {
                    str += $" 消耗{cost}咖力";
                }
                else
                {
                    str += $"<color=red> 消耗{cost}咖力</color>";
                }
            }
            return str;
        }

        string GetFaceEffectDesc(EnumFaceEffect effect)
        {
            string desc = "";
            switch (effect)
            {
                // Null logs and returns an empty description, so it is never offered as an option.
                case EnumFaceEffect.Null: DebugDev.LogError("类型不对"); break; ;
                case EnumFaceEffect.AutoToCompanyReq:
                    {
                        var starContract = LifePlayer.SelfPlayer.StarCore.Contract;
                        // The company-requirement label names the target place. It stays empty
                        // without a contract, a requirement, or a non-empty place description.
                        if (starContract != null && starContract.CompanyReq != null)
                        {
                            string labelDesc = starContract.CompanyReq.SchedulePlace.GetSchedulePlaceDesc();
                            if (string.IsNullOrEmpty(labelDesc) == false)
                            {
                                desc = "听从安排(前往" + labelDesc + ")";
                            }                            
                        }
                    }
                    break;
                case EnumFaceEffect.RailCar:
                    desc = "放慢脚步(投掷点数-2)"; break;
                case EnumFaceEffect.Foot:
                    desc = "专车接送(投掷点数+3)"; break;
                case EnumFaceEffect.Car:
                    desc = "豪车接送(投掷点数+5)";break;
                case EnumFaceEffect.Van:
                    desc = "豪横车队(使用两个骰子)"; break;
                case EnumFaceEffect.Custom:
                    desc = "事务独断(自主指定日程内容)"; break;
                default:
                    DebugDev.LogError("拓展枚举");
                    break;
            }
            return desc;
        }
        int GetStarWeightCost(EnumFaceEffect faceEffect)
        {
            int desc = 0;
            switch (faceEffect)
            {
                // Costs in weight: AutoToCompanyReq 30, RailCar and Foot 20, Car 50, Van 70,
                // Custom 100. Null and unlisted values cost 0, and unlisted values also log.
                case EnumFaceEffect.AutoToCompanyReq:
                    desc = 30;break;
                case EnumFaceEffect.RailCar:
                case EnumFaceEffect.Foot:
                    desc = 20;break;
                case EnumFaceEffect.Car:
                    desc = 50; break;
                case EnumFaceEffect.Van:
                    desc = 70; break;
                case EnumFaceEffect.Custom:
                    desc = 100; break;
                case EnumFaceEffect.Null: break; ;
                default:
                    DebugDev.LogError("拓展枚举");
                    break;
            }
            return desc;
        }
        #endregion
        #endregion
    }
}
