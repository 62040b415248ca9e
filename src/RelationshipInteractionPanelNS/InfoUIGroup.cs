/*
 * Fills the information side of the relationship interaction panel for one person,
 * `m_Parent.CurrentPlayer`, and builds that person's list of interaction buttons. `InitData`
 * stores the scroll view and awaits `LoadInfoUIGroup`. That method subscribes to favour,
 * emotional-state and city-change updates, fills the labels and fill bars, loads a portrait, and
 * then calls `GenerateInteractOption`. `GenerateInteractOption` clears the scroll content and asks
 * a series of `Check…` methods to add buttons that fit the relationship, the ages and the area.
 * Most buttons route clicks through `WrapInteractionButtonClick`, and most handlers use a named
 * behaviour marker keyed by the person's ID to refuse repeating an action. `OnClose` removes the
 * subscriptions that `RegistryUIMsgAction` added.
 */
using System.Collections.Generic;
using CatLib;
using CodeStage.AntiCheat.ObscuredTypes;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifeRealtionship;
using SecondLife.Game.LifeRegion;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using WingjoyEventSource.Runtime.API;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyUtility.Runtime;
using static Wingjoy.Framework.Runtime.CoreMain;

namespace HotFixUIForm.RelationshipInteractionPanelNS
{
    /// <summary>
    /// Reads the shared `CurrentPlayer` and its callbacks from the parent panel, so `BindParent`
    /// must run before `OnInit`'s listeners fire and before `InitData`. The labels and images are
    /// found by hierarchy path in `InstallField`.
    /// </summary>
    public class InfoUIGroup : UIGroupBase
    {
        /// <summary>
        /// Owning panel that holds the person being shown. Nearly every method dereferences it
        /// without a null check.
        /// </summary>
        [SerializeField] private RelationshipInteractionPanel m_Parent;
        [SerializeField] private RectTransform m_InfoRootRectTransform;
        [SerializeField] private RawImage m_PersonHeadRawImage;
        [SerializeField] private TextMeshProUGUI m_ApplationLabelTextMeshProUGUI;
        [SerializeField] private Button m_BtnPropertyButton;
        [SerializeField] private TextMeshProUGUI m_BtnPropertyLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_NameAndAppellationLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_AreaLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_FavorLabelTextMeshProUGUI;
        [SerializeField] private Image m_FavorValueImage;
        [SerializeField] private TextMeshProUGUI m_MoneyLabelTextMeshProUGUI;
        [SerializeField] private Image m_MoneyValueImage;
        [SerializeField] private TextMeshProUGUI m_AgeTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_DiplomaTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_ProfessionTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_LoveHistoryTextMeshProUGUI;
        
        /// <summary>
        /// Scroll view whose content receives every generated interaction button. It is set only by
        /// `InitData`, so `GenerateInteractOption` must not run before that.
        /// </summary>
        private ScrollRect m_scrollRect;
        
        /// <summary>
        /// 互动Item
        /// </summary>
        private GameObject relaInteractGenericItem;
        /// <summary>
        /// Atlas for the interaction icons and the two area background sprites, loaded once in
        /// `OnInit`.
        /// </summary>
        private SpriteAtlas iconAtlas;
        /// <summary>
        /// Description database used for the invite, call, give-money, close, play, chat, argue and
        /// mourn texts.
        /// </summary>
        private DescriptionDatabase descDatabase;
        /// <summary>
        /// Loaded in `OnInit` alongside the other assets.
        /// </summary>
        private Material hpMat;

        /// <summary>
        /// Resolves every serialized UI reference by path under this group's transform. If any path
        /// is renamed in the prefab, `Find` returns null and the following `GetComponent` throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_InfoRootRectTransform = Transform.Find("InfoRoot").GetComponent<RectTransform>();
            m_PersonHeadRawImage = Transform.Find("InfoRoot/HeadIconRoot/Mask/PersonHead").GetComponent<RawImage>();
            m_ApplationLabelTextMeshProUGUI = Transform.Find("InfoRoot/HeadIconRoot/ApplationRoot/ApplationLabel").GetComponent<TextMeshProUGUI>();
            m_BtnPropertyButton = Transform.Find("InfoRoot/BtnProperty").GetComponent<Button>();
            m_BtnPropertyLabelTextMeshProUGUI = Transform.Find("InfoRoot/BtnProperty/BtnPropertyLabel").GetComponent<TextMeshProUGUI>();
            m_NameAndAppellationLabelTextMeshProUGUI = Transform.Find("InfoRoot/NameAndAppellationLabel").GetComponent<TextMeshProUGUI>();
            m_AreaLabelTextMeshProUGUI = Transform.Find("InfoRoot/NameAndAppellationLabel/Area/AreaLabel").GetComponent<TextMeshProUGUI>();
            m_FavorLabelTextMeshProUGUI = Transform.Find("InfoRoot/Favor/FavorLabel").GetComponent<TextMeshProUGUI>();
            m_FavorValueImage = Transform.Find("InfoRoot/Favor/Progress/FavorValue").GetComponent<Image>();
            m_MoneyLabelTextMeshProUGUI = Transform.Find("InfoRoot/Money/MoneyLabel").GetComponent<TextMeshProUGUI>();
            m_MoneyValueImage = Transform.Find("InfoRoot/Money/Progress/MoneyValue").GetComponent<Image>();
            m_AgeTextMeshProUGUI = Transform.Find("InfoRoot/Age").GetComponent<TextMeshProUGUI>();
            m_DiplomaTextMeshProUGUI = Transform.Find("InfoRoot/Diploma").GetComponent<TextMeshProUGUI>();
            m_ProfessionTextMeshProUGUI = Transform.Find("InfoRoot/Profession").GetComponent<TextMeshProUGUI>();
            m_LoveHistoryTextMeshProUGUI = Transform.Find("InfoRoot/LoveHistory").GetComponent<TextMeshProUGUI>();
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

        /// <summary>
        /// Must be called by the parent before this group is used, because `m_Parent` is the only
        /// route to `CurrentPlayer`.
        /// </summary>
        public virtual void BindParent(RelationshipInteractionPanel parent)
        {
            m_Parent = parent;
        }
        
        /// <summary>
        /// Loads the shared assets and sets the two static bar captions once, before any data is
        /// loaded.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            
            // Assets are fetched by string key from `DatabaseSet`. A wrong key leaves the field
            // null, and the first button build would fail.
            hpMat = DatabaseSet.GetAsset<Material>("HpMat");
            descDatabase = DatabaseSet.GetDatabase<DescriptionDatabase>();
            relaInteractGenericItem = DatabaseSet.GetAsset<GameObject>("RelaInteractGenericItem");
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            
            m_FavorLabelTextMeshProUGUI.text = Loc.GS("[InfoUIGroupLogic.favorityTag]");
            m_MoneyLabelTextMeshProUGUI.text = Loc.GS("[InfoUIGroupLogic.salaryTag]");
            
            // Listeners are cleared first so that initialising again does not stack a second
            // property-window handler.
            m_BtnPropertyButton.onClick.RemoveAllListeners();
            m_BtnPropertyButton.AddOpenPanelButtonListener(OnButtonPropertyClick);
        }
        
        /// <summary>
        /// Entry point for loading data. The caller passes the `ScrollRect` that will host the
        /// buttons, and any other object type makes the cast throw `InvalidCastException`.
        /// </summary>
        public async UniTask InitData(object userData)
        {
            // The scroll rect has to be stored before `LoadInfoUIGroup` runs, because that method
            // ends in `GenerateInteractOption`, which uses `m_scrollRect.content`.
            m_scrollRect = (ScrollRect)userData;
            await LoadInfoUIGroup();
        }

        /// <summary>
        /// Reverses `RegistryUIMsgAction` and releases assets that were loaded in place. The
        /// portrait camera is released separately through the parent's close callback set in
        /// `LoadInfoUIGroup`.
        /// </summary>
        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Uses `-=` so that only this group's handlers are removed, leaving other subscribers
            // on the same person intact.
            m_Parent.CurrentPlayer.Favorability.UIMsgAction -= OnCurPlayerFavorChange;
            m_Parent.CurrentPlayer.OnEmotionalStateChange -= OCurPlayerEmotionalStateChange;
            this.ClearAssetsInPlace();
            // Builds the same per-person event id that `RegistryUIMsgAction` registered with. The
            // format is filled with the person's ID, and a different id would leave the city
            // listener registered.
            string currentCityChangeId = Constant.UIMsg.CurrentCityChangeFormat;
            currentCityChangeId = string.Format(currentCityChangeId, m_Parent.CurrentPlayer.ID);
            CustomHelper.LifeEventRemoveListener(currentCityChangeId, OnCurrentCityChange);
        }

        /// <summary>
        /// Called at the start of each `LoadInfoUIGroup`. Each call adds one more copy of every
        /// handler, so each load should be paired with an `OnClose`.
        /// </summary>
        private void RegistryUIMsgAction()
        {
            // The favour and emotional-state callbacks redraw the favour bar, the appellation and
            // the love-history line live while the panel is open.
            m_Parent.CurrentPlayer.Favorability.UIMsgAction += OnCurPlayerFavorChange;
            m_Parent.CurrentPlayer.OnEmotionalStateChange += OCurPlayerEmotionalStateChange;
            
            //城镇变动
            string currentCityChangeId = Constant.UIMsg.CurrentCityChangeFormat;
            currentCityChangeId = string.Format(currentCityChangeId, m_Parent.CurrentPlayer.ID);
            // Listens for the city-change event of this specific person only, because the id
            // embeds `CurrentPlayer.ID`.
            CustomHelper.LifeEventDispatcherRegiter(currentCityChangeId, OnCurrentCityChange, true);
        }
        
        //城镇变动
        private void OnCurrentCityChange(object sender, System.EventArgs args)
        {
            // Only the area badge depends on the city, so this is the only part redrawn here.
            RefreshArea();
        }
        
        /// <summary>
        /// The changed amount is ignored, and the bar is redrawn from the current total.
        /// </summary>
        private void OnCurPlayerFavorChange(int changedValue)
        {
            // A dead person shows an empty bar (fill 0) whatever the stored favour is.
            int favorValue = m_Parent.CurrentPlayer.IsDead ? 0 : m_Parent.CurrentPlayer.Favorability.Value;
            // Favour is treated as a 0–100 scale mapped to a 0–1 fill. For example, favour 75
            // gives a fill of 0.75.
            UIComponetHelper.SetFavorFill(m_FavorValueImage, favorValue * 1f / 100f);
            // Tells other UI, by message name, which person's favour changed. The payload pairs
            // the ID with the raw favour value, which is sent even when the person is dead.
            CoreHotFix.UI.SendUIMessage("RefreshRelaItemFavor", new KeyValuePair<int, int>(m_Parent.CurrentPlayer.ID, m_Parent.CurrentPlayer.Favorability.Value));
        }
        
        /// <summary>
        /// Updates both places that depend on the relationship state: the appellation under the
        /// portrait and the love-history line.
        /// </summary>
        private void OCurPlayerEmotionalStateChange(EnumEmotionalState emotionalState)
        {
            m_ApplationLabelTextMeshProUGUI.text = m_Parent.CurrentPlayer.GetAppellationDescribe();
            m_LoveHistoryTextMeshProUGUI.text = string.Format(Loc.GS("[InfoUIGroupLogic.loveHistoryFormat]"), CustomHelper.GetEmotionStateStr(emotionalState));
        }
        
        /// <summary>
        /// Regenerates this group's buttons from the new state and then asks the relationship panel
        /// to reload, so both views reflect the change.
        /// </summary>
        private void RefreshInteractionAndRelaPanel()
        {
            GenerateInteractOption();
            CoreHotFix.UI.SendUIMessage("ReLoadRelationshipPanel", null);
        }

        /// <summary>
        /// Assigning null drops every subscriber on these two delegates, not only this group's
        /// handlers, unlike the `-=` removal in `OnClose`.
        /// </summary>
        public void CancelRegistryUIMsgAction()
        {
            m_Parent.CurrentPlayer.Favorability.UIMsgAction = null;
            m_Parent.CurrentPlayer.OnEmotionalStateChange = null;
        }
        
        /// <summary>
        /// Compares the full area names of the player and the shown person. An exact string match
        /// counts as the same area.
        /// </summary>
        private void RefreshArea()
        {
            // Same area shows plain text on the identical-area background. Otherwise the name is
            // tinted and the different-area background is used.
            if (LifePlayer.SelfPlayer.CurrentArea.FullAreaName ==
                m_Parent.CurrentPlayer.CurrentArea.FullAreaName)
            {
                m_AreaLabelTextMeshProUGUI.text =
                    m_Parent.CurrentPlayer.CurrentArea.FullAreaName;
                // The background image sits on the label's parent object, not on the label itself.
                m_AreaLabelTextMeshProUGUI.transform.parent.GetComponent<Image>().sprite =
                    iconAtlas.GetSprite("Img_Relationship_IdenticalAreaBg");
            }
            else
            {
                m_AreaLabelTextMeshProUGUI.text = "<color=#8E617E>" + m_Parent.CurrentPlayer.CurrentArea.FullAreaName + "</color>";
                m_AreaLabelTextMeshProUGUI.transform.parent.GetComponent<Image>().sprite =
                    iconAtlas.GetSprite("Img_Relationship_DifferentAreaBg");
            }
        }
        
        /// <summary>
        /// 加载界面右侧界面信息
        /// </summary>
        public async UniTask LoadInfoUIGroup()
        {

            // Subscriptions come first so that changes made during the awaited portrait load below
            // still reach the labels.
            RegistryUIMsgAction();

            m_NameAndAppellationLabelTextMeshProUGUI.text = m_Parent.CurrentPlayer.FullName;
            
            // Sets the area badge immediately. Later city changes reach it through
            // `OnCurrentCityChange`.
            RefreshArea();

            // The salary bar treats 500000 as full. For example, a salary of 100000 gives a fill
            // of 0.2, and anyone without a current job shows 0.
            if (m_Parent.CurrentPlayer.CareerPathData.CurrentJobData != null)
                UIComponetHelper.SetFavorFill(m_MoneyValueImage, m_Parent.CurrentPlayer.CareerPathData.CurrentJobData.Salary / 500000f);
            else
                UIComponetHelper.SetFavorFill(m_MoneyValueImage, 0);

            // Age and diploma use localized format strings with one placeholder each. The diploma
            // text comes from `GetDiploma`.
            m_AgeTextMeshProUGUI.text = string.Format(Loc.GS("[Constant.LocStr.AgeFormat]"), m_Parent.CurrentPlayer.Age.Value);
            m_DiplomaTextMeshProUGUI.text = string.Format(Loc.GS("[InfoUIGroupLogic.diplomaFormat]"), GetDiploma());
            
            // With a current job, the job name fills the profession line. Without one, the
            // person's life status picks a substitute word.
            if(m_Parent.CurrentPlayer.CareerPathData.CurrentJobData != null)
                m_ProfessionTextMeshProUGUI.text = string.Format(Loc.GS("[InfoUIGroupLogic.jobFormat]"), m_Parent.CurrentPlayer.CareerPathData.CurrentJobData.Name);
            else
            {
                // Life statuses without a case leave `str` null, which `string.Format` renders as
                // an empty slot.
                string str = null;
                switch (m_Parent.CurrentPlayer.LifeStatus)
                {
                    case EnumLifeStatus.Unknown:
                        str = "无";
                        break;
                    case EnumLifeStatus.Student:
                        str = Loc.GS("[MainButtonsUIGroupLogic.student]");
                        break;
                    case EnumLifeStatus.Pensioner:
                        str = Loc.GS("[MainButtonsUIGroupLogic.noJobDesc]");
                        break;
                    case EnumLifeStatus.Retire:
                        str = Loc.GS("[LifePlayer.Career.Retire]");
                        break;
                }
                
                m_ProfessionTextMeshProUGUI.text = string.Format(Loc.GS("[InfoUIGroupLogic.jobFormat]"), str);
            }

            m_ApplationLabelTextMeshProUGUI.text = m_Parent.CurrentPlayer.GetAppellationDescribe();
            
            // Same 0–100 to 0–1 mapping as `OnCurPlayerFavorChange`, but done here without the
            // dead check. `SetInfoPos` below zeroes the bar for the dead afterwards.
            UIComponetHelper.SetFavorFill(m_FavorValueImage, m_Parent.CurrentPlayer.Favorability.Value * 1f / 100f);

            m_LoveHistoryTextMeshProUGUI.text = string.Format(Loc.GS("[InfoUIGroupLogic.loveHistoryFormat]"), CustomHelper.GetEmotionStateStr(m_Parent.CurrentPlayer.EmotionalState));
            
            // Living people get a live 3D portrait rendered to the raw image. The dead get a fixed
            // death texture.
            if (!m_Parent.CurrentPlayer.IsDead)
            {
                // The model is awaited, so the portrait can appear a moment after the rest of the
                // labels.
                ModelData modelData = await ModelFactory.GetUIModel(m_Parent.CurrentPlayer);
                modelData.SetCameraRT(EnumPlayerModelCamera.Portrait, m_PersonHeadRawImage);
                // Registers the portrait camera release with the parent, so the camera is recycled
                // when the panel closes.
                m_Parent.SetCloseCallBck(()=>{
                    modelData.RecycleCamera(EnumPlayerModelCamera.Portrait);
                });
            }
            else
            {
                // The full uvRect below resets any cropping left on the raw image by a previous
                // portrait camera.
                m_PersonHeadRawImage.texture = await DatabaseSet.GetDatabase<AvatarDatabase>().Death.LoadTexture2D(this);
                m_PersonHeadRawImage.uvRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
            }
            
            // Must follow the fills above, because for the dead it overwrites the favour and
            // salary fills with 0 and hides the rows that do not apply.
            SetInfoPos(m_Parent.CurrentPlayer.IsDead);
            
            // Builds the button list last, once all state it reads is shown.
            GenerateInteractOption();
        }
        
        /// <summary>
        /// Rebuilds the whole button list from scratch. The order of the calls below is the order
        /// of the buttons in the scroll view.
        /// </summary>
        public void GenerateInteractOption()
        {
            // Existing buttons are removed first, so calling this again after a state change never
            // duplicates entries.
            m_scrollRect.content.ClearChilds();

            // 在牢狱中
            LifePlayer lifePlayer = LifePlayer.SelfPlayer;
            // A jailed player who is allowed a prison call sees only the call button for a living
            // person, and all other interactions are skipped.
            if (lifePlayer.IsPrisoner() && lifePlayer.InPrisonData.IsPrisonCall && !m_Parent.CurrentPlayer.IsDead)
            {
                // This button bypasses the prison gate in `WrapInteractionButtonClick`, which
                // would otherwise block a prisoner.
                CheckPrisonCall();
                return;
            }
            
            //临终悼念
            CheckMourn();
            
            //死亡之后将之后的交互全部不显示
            if (m_Parent.CurrentPlayer.IsDead)
                return;
            
            //联系感情
            CheckCloseTo();
            
            //聊天
            CheckChats();
            
            //邀请前来
            CheckInviteToComehere();
            
            //一起玩耍
            CheckPlay();

            //索钱
            CheckAskMoney();
            
            //给予零花钱
            CheckGiveMoney();
            
            //询问经济情况
            CheckEconomicSituation();
            
            //给于礼物
            CheckGiveAsset();
            
            //训导熏陶
            CheckTrain();

            //报名培训班
            CheckSignUpArtClass();
           
            //给孩子买衣服
            CheckChildCloth();

            //催促子女谈恋爱
            CheckUrgeChildLove();

            //催促结婚生子
            CheckUrgeHaveBaby();

            //催促平平安安结个婚
            CheckUrgeMarrige();

            //劝分
            CheckPersuadeToLeave();

            //劝离
            CheckPersuadeToDivorce();

            //筹备婚礼
            CheckWeddingPlan();
            
            //取消订婚
            CheckCancelEngagement();
            
            //求婚
            CheckPropose();

            //生孩子
            CheckHaveBaby();

            //离婚分手
            CheckBreakUp();

            // Marriage dissolution button for spouses, placed right after the break-up check for
            // lovers.
            CheckDivorceAndSeparation();

            //家庭属性
            CheckFamilyProperty(); 

            // Confession and break-off are appended last. Both apply to friends, so a single adult
            // friend of the opposite gender gets both.
            CheckConfession();

            CheckBreakOff();
        }

        /// <summary>
        /// Fills description templates. `{0}` becomes the person's appellation name, and `{1}`
        /// becomes the localized him or her, chosen by whether the person is male.
        /// </summary>
        private string HandleDesc(string str)
        {
            // A null or empty template returns a fixed fallback message instead of text with
            // unfilled placeholders.
            if (string.IsNullOrEmpty(str))
            {
                return "抽到了空的描述";
            }

            // Uses `Replace` instead of `string.Format`, so other braces in the template are left
            // untouched and a missing placeholder does not throw.
            str = str.Replace("{0}", m_Parent.CurrentPlayer.GetAppellationName());
            str = str.Replace("{1}", m_Parent.CurrentPlayer.Gender == EnumGender.Male ? Loc.GS("[InfoUIGroupLogic.him]") : Loc.GS("[InfoUIGroupLogic.her]"));
            return str;
        }
        
        private void CheckCardGame()
        {
        }

        /// <summary>
        /// 邀请前来
        /// </summary>
        private void CheckInviteToComehere()
        {
            // Only adults (18 or older) can be invited, and only when they live in a different
            // area.
            if (m_Parent.CurrentPlayer.Age.Value >= 18) 
            {
                if (m_Parent.CurrentPlayer.IsPlayerSameCurrentArea(LifePlayer.SelfPlayer))
                    return;
                // Inviting from another area requires a phone in the life's equipped digital
                // items. Without one, no button is added at all.
                if (Life.CurrentLife.IsEquipDigitalItem(EnumDigitalItem.MobilePhone))
                {
                    Button inviteToComehereObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
                    inviteToComehereObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_InviteToBeHere");
                    inviteToComehereObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "邀请前来";
                    inviteToComehereObj.onClick.RemoveAllListeners();
                    // The click goes through `WrapInteractionButtonClick`, so jailed players are
                    // stopped before `OnInviteToComehereClick` runs.
                    inviteToComehereObj.AddListenerWithAudio(WrapInteractionButtonClick(OnInviteToComehereClick));
                }
            }
        }
        
        /// <summary>
        /// 联系感情
        /// </summary>
        private void CheckCloseTo()
        {
            // Applies only to people counted as relatives or family members. Friends and lovers
            // use `CheckChats` instead.
            if (!(m_Parent.CurrentPlayer.IsRelatives(Constant.LocStr.Relative) || m_Parent.CurrentPlayer.IsRelatives(Constant.LocStr.FamilyMember)))
                return;
            // Computed once here and captured by the click lambda. The area is therefore fixed
            // when the button is built, and a later move is picked up only when the list is
            // regenerated.
            bool sameArea = m_Parent.CurrentPlayer.IsPlayerSameCurrentArea(LifePlayer.SelfPlayer);
            // Grandparents need a player aged 16 or older. The extended relatives and in-laws
            // listed return with no button, and any other appellation falls through to build one.
            switch (m_Parent.CurrentPlayer.Appellation)
            {
                case EnumAppellation.Grandfather:
                case EnumAppellation.Grandmother:
                case EnumAppellation.MaternalGrandfather:
                case EnumAppellation.MaternalGrandmother:
                    // For example, a 15-year-old player gets no close-to button for a grandmother.
                    // `CheckPlay` offers that age group the play button instead.
                    if (LifePlayer.SelfPlayer.Age.Value < 16)
                        return;
                    break;
                case EnumAppellation.Uncle:
                case EnumAppellation.Aunt:
                case EnumAppellation.MaternalUncle:
                case EnumAppellation.MaternalAunt:
                case EnumAppellation.Nephew:
                case EnumAppellation.Niece:
                case EnumAppellation.MaleCousin:
                case EnumAppellation.FemaleCousin:
                case EnumAppellation.FatherInLaw:
                case EnumAppellation.MotherInLaw:
                    return;
            }

            // The same button switches between a visit and a phone call depending on the area. The
            // call costs money in `OnCloseToClick`.
            string closeToImagePath = sameArea ? "Img_RelationshipInteractionPanel_Close" : "Img_RelationshipInteractionPanel_Call";
            Button closeToObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            closeToObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite(closeToImagePath);
            closeToObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = sameArea ? Loc.GS("[InfoUIGroupLogic.closeTo]") : "打电话";
            closeToObj.onClick.RemoveAllListeners();
            closeToObj.AddListenerWithAudio(WrapInteractionButtonClick(()=>OnCloseToClick(sameArea)));
        }
        
        /// <summary>
        /// 玩耍
        /// </summary>
        private void CheckPlay()
        {
            // The mirror of the grandparent age gate in `CheckCloseTo`: only players under 16 can
            // play, only in the same area, and only with one of the four grandparents.
            if(LifePlayer.SelfPlayer.Age.Value >=16)
                return;
            if(!m_Parent.CurrentPlayer.IsPlayerSameCurrentArea(LifePlayer.SelfPlayer))
                return;
            if(m_Parent.CurrentPlayer.Appellation != EnumAppellation.MaternalGrandfather && 
               m_Parent.CurrentPlayer.Appellation != EnumAppellation.MaternalGrandmother &&
               m_Parent.CurrentPlayer.Appellation != EnumAppellation.Grandfather &&
               m_Parent.CurrentPlayer.Appellation != EnumAppellation.Grandmother)
                return;
            
            // Uses a fixed localized constant as the label, the same one used as the dialog title
            // in `OnPlayClick`.
            Button playObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            playObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_Play");
            playObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Constant.LocStr.PlayWith;
            playObj.onClick.RemoveAllListeners();
            playObj.AddListenerWithAudio(WrapInteractionButtonClick(OnPlayClick));
        }
        
        /// <summary>
        /// 聊天
        /// </summary>
        private void CheckChats()
        {
            // Chat is offered to friends and boyfriends or girlfriends only.
            if (!(m_Parent.CurrentPlayer.Appellation == EnumAppellation.Friend || m_Parent.CurrentPlayer.Appellation == EnumAppellation.Boyfriend || m_Parent.CurrentPlayer.Appellation == EnumAppellation.Girlfriend))
                return;
            // Same area means an in-person chat icon and label. Otherwise the button reads as a
            // phone call, and `OnChatsClick` then checks for a phone.
            bool isSameArea = m_Parent.CurrentPlayer.IsPlayerSameCurrentArea(LifePlayer.SelfPlayer);
            string chatsPath = isSameArea ? "Img_RelationshipInteractionPanel_chat" : "Img_RelationshipInteractionPanel_Call";
            Button chatsObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            chatsObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite(chatsPath);
            chatsObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = isSameArea ? Loc.GS("[InfoUIGroupLogic.chatWith]") : "打电话";
            chatsObj.onClick.RemoveAllListeners();
            chatsObj.AddListenerWithAudio(WrapInteractionButtonClick(()=>OnChatsClick(isSameArea)));
        }
        
        /// <summary>
        /// 索钱
        /// </summary>
        private void CheckAskMoney()
        {
            // Players under 3 cannot ask for money, and the request only goes to a father or
            // mother.
            if(LifePlayer.SelfPlayer.Age.Value < 3)
                return;

            if (m_Parent.CurrentPlayer.Appellation != EnumAppellation.Father &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Mother) 
                return;

            // Any entry in the player's job data hides the button, so a player who has had a job
            // can no longer ask parents for money.
            if (LifePlayer.SelfPlayer.CareerPathData.JobData.Count != 0)
                return;
            
            Button askMoneyObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            askMoneyObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_ChargeMoney");
            askMoneyObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.askMoney]");
            askMoneyObj.onClick.RemoveAllListeners();
            askMoneyObj.AddListenerWithAudio(WrapInteractionButtonClick(OnAskMoneyClick));
        }
        
        /// <summary>
        /// 给零花钱
        /// </summary>
        private void CheckGiveMoney()
        {
            // The player must be 18 or older, and the target's age must be above 0.
            if (LifePlayer.SelfPlayer.Age.Value < 18 || m_Parent.CurrentPlayer.Age.Value <= 0)
            {
                return;
            }

            // Decides between handing over money in person and a remittance. `OnGiveMoneyClick`
            // charges a fee only for remittances.
            bool isSameArea = m_Parent.CurrentPlayer.IsPlayerSameCurrentArea(LifePlayer.SelfPlayer);

            string titleStr = isSameArea ? Loc.GS("[InfoUIGroupLogic.giveMoney]") : "汇款";
            string giveMoneyPath = isSameArea ? "Img_RelationshipInteractionPanel_GiveMoney" : "Img_RelationshipInteractionPanel_HuiKuan";
            Button giveMoneyOBj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            giveMoneyOBj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite(giveMoneyPath);
            giveMoneyOBj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = titleStr;
            giveMoneyOBj.AddListenerWithAudio(WrapInteractionButtonClick(()=>OnGiveMoneyClick(isSameArea)));
        }

        /// <summary>
        /// 给于礼物
        /// </summary>
        private void CheckGiveAsset()
        {
            // Gifts are open to any relationship once the player is 6. The gift panel opens
            // through the open-panel listener rather than the audio one.
            if(LifePlayer.SelfPlayer.Age.Value < 6)
                return;
            
            Button giveAssetObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            giveAssetObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_GiftGiving");
            giveAssetObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[RelationshipInteractionPanel.TitleGiveGift]");
            giveAssetObj.onClick.RemoveAllListeners();
            giveAssetObj.AddOpenPanelButtonListener(WrapInteractionButtonClick(OnGiveGiftClick));
        }

        /// <summary>
        /// 训导熏陶
        /// </summary>
        private void CheckTrain()
        {
            // Training is hidden for players aged 23 or younger while `CustomHelper.DebugClose` is
            // true. With it false, the age gate is skipped.
            if(LifePlayer.SelfPlayer.Age.Value <= 23 && CustomHelper.DebugClose)
                return;
            
            // The list is captured by the click lambda, so the window shows the trainings that
            // were available when the button was built.
            List<LifePlayer.DoingFamilyTrainingThing> trainList = m_Parent.CurrentPlayer.GetAvailableTrainings();
            if (trainList.Count > 0)
            {
                Button btnTrain = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
                btnTrain.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_Culture");
                btnTrain.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[RelationshipInteract.Train]");
                btnTrain.onClick.RemoveAllListeners();
                // Clears the parent's `isSignArtClass` flag before opening the shared train
                // window. `CheckSignUpArtClass` sets the same flag to true, so the flag tells the
                // window which flow opened it.
                btnTrain.AddListenerWithAudio(WrapInteractionButtonClick(() =>
                {
                    //报名辅导班需要的
                    m_Parent.isSignArtClass = false;
                    OnTrainClick(trainList);
                }));
            }
        }

        /// <summary>
        /// Offers buying clothes for a minor child or grandchild who lives in the same area.
        /// </summary>
        private void CheckChildCloth()
        {
            // In villages, the button also needs a clothes shop in this year's village store data.
            // That data is looked up by a key built from the current city name.
            if (LifePlayer.SelfPlayer.CurrentCityLevel == EnumCityLevel.VILLAGE)
            {
                List<EnumActivitiesType> result = Life.CurrentLife
                    .GetTriggerBehaviorUserData("YearsVillageStoreData" + LifePlayer.SelfPlayer.CurrentCityName) as
                    List<EnumActivitiesType>;
                // Missing or wrongly typed store data counts as no shop, because the `as` cast
                // yields null.
                if (result == null || !result.Contains(EnumActivitiesType.ClothesShop))
                    return;
            }

            if (m_Parent.CurrentPlayer.Appellation != EnumAppellation.Son &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Daughter && 
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Granddaughter &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Grandson)
                return;
            
            // Adults never get this button. Minors are excluded when their life stage, as an
            // integer, is 0 or below.
            if (m_Parent.CurrentPlayer.Age.Value <18)
            {
                if ((int)m_Parent.CurrentPlayer.LifeStage <= 0)
                    return;
                if (!m_Parent.CurrentPlayer.IsPlayerSameCurrentArea(LifePlayer.SelfPlayer))
                    return;
                Button btnChildCloth = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
                btnChildCloth.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_Culture");
                btnChildCloth.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "给孩子买衣服";
                btnChildCloth.onClick.RemoveAllListeners();
                // Opens the clothing choice panel with the child as the subject. The empty
                // callback means nothing runs after the panel opens.
                btnChildCloth.AddListenerWithAudio(WrapInteractionButtonClick(() =>CoreHotFix.UI.Open<ClothShopChoicePanel>(OpenMode.TopSwitch, m_Parent.CurrentPlayer, (panel) => { } )));
            }
        }
        /// <summary>
        /// 催促子女谈恋爱
        /// </summary>
        private void CheckUrgeChildLove()
        {
            // Matchmaking is for single children or grandchildren.
            if (m_Parent.CurrentPlayer.Appellation != EnumAppellation.Son &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Daughter &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Granddaughter &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Grandson)
                return;

            if (m_Parent.CurrentPlayer.EmotionalState == EnumEmotionalState.Single)
            {
                // Single people older than 55 are excluded.
                if (m_Parent.CurrentPlayer.Age.Value > 55)
                    return;

                // `&&` binds tighter than `||`, so the test reads as female under 20 or male under
                // 22. For example, a 21-year-old daughter qualifies but a 21-year-old son does
                // not.
                if (m_Parent.CurrentPlayer.Gender == EnumGender.Female && m_Parent.CurrentPlayer.Age.Value < 20 ||
                    m_Parent.CurrentPlayer.Gender == EnumGender.Male && m_Parent.CurrentPlayer.Age.Value < 22)
                    return;
                
                Button urgeChildLoveObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
                urgeChildLoveObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_Spawn");
                urgeChildLoveObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "安排相亲";
                urgeChildLoveObj.onClick.RemoveAllListeners();
                urgeChildLoveObj.AddListenerWithAudio(WrapInteractionButtonClick(OnUrgeChildLoveClick));
            }
        }
        /// <summary>
        /// 催促结婚生子
        /// </summary>
        private void CheckUrgeHaveBaby()
        {
            // Urging a baby is offered when the child or grandchild is in the `Loved` state.
            if (m_Parent.CurrentPlayer.Appellation != EnumAppellation.Son &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Daughter &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Granddaughter &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Grandson)
                return;

            // `CheckPersuadeToDivorce` also keys on `Loved`, so a son or daughter in that state
            // gets both buttons.
            if (m_Parent.CurrentPlayer.EmotionalState == EnumEmotionalState.Loved)
            {
                Button urgeHaveBabyObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
                urgeHaveBabyObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_Spawn");
                urgeHaveBabyObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.urgeHaveBaby]");
                urgeHaveBabyObj.onClick.RemoveAllListeners();
                urgeHaveBabyObj.AddListenerWithAudio(WrapInteractionButtonClick(OnUrgeHaveBabyClick));
            }
        }
        /// <summary>
        /// 催促平平安安结个婚
        /// </summary>
        private void CheckUrgeMarrige()
        {
            // Urging marriage is offered when the child or grandchild is in the `Dating` state.
            if (m_Parent.CurrentPlayer.Appellation != EnumAppellation.Son &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Daughter &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Granddaughter &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Grandson)
                return;

            if (m_Parent.CurrentPlayer.EmotionalState == EnumEmotionalState.Dating)
            {
                Button urgeMarrigeObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
                urgeMarrigeObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_UrgeMarriage");
                urgeMarrigeObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.urgeMarrige]");
                urgeMarrigeObj.onClick.RemoveAllListeners();
                urgeMarrigeObj.AddListenerWithAudio(WrapInteractionButtonClick(OnUrgeMarrigeClick));
            }
        }
        /// <summary>
        /// 劝分
        /// </summary>
        private void CheckPersuadeToLeave()
        {
            // Limited to sons and daughters, unlike the urge buttons, which also cover
            // grandchildren.
            if (m_Parent.CurrentPlayer.Appellation != EnumAppellation.Son &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Daughter)
                return;

            // Shares the `Dating` condition with `CheckUrgeMarrige`, so a dating son or daughter
            // sees both the urge and the persuade-to-break-up options.
            if (m_Parent.CurrentPlayer.EmotionalState == EnumEmotionalState.Dating)
            {
                Button persuadeToLeaveObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
                persuadeToLeaveObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_PersuadeToBreakUp");
                persuadeToLeaveObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.persuadeToLeave]");
                persuadeToLeaveObj.onClick.RemoveAllListeners();
                persuadeToLeaveObj.AddListenerWithAudio(WrapInteractionButtonClick(OnPersuadeToLeaveClick));
            }
        }
        /// <summary>
        /// 劝离
        /// </summary>
        private void CheckPersuadeToDivorce()
        {
            // Sons and daughters in the `Loved` state can be persuaded to divorce. The icon is the
            // same as the break-up one.
            if (m_Parent.CurrentPlayer.Appellation != EnumAppellation.Son &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Daughter)
                return;

            if (m_Parent.CurrentPlayer.EmotionalState == EnumEmotionalState.Loved)
            {
                Button persuadeToDivorceObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
                persuadeToDivorceObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_PersuadeToBreakUp");
                persuadeToDivorceObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.persuadeToDivorce]");
                persuadeToDivorceObj.onClick.RemoveAllListeners();
                persuadeToDivorceObj.AddListenerWithAudio(WrapInteractionButtonClick(OnPersuadeToDivorceClick));
            }
        }
        /// <summary>
        /// 取消订婚
        /// </summary>
        private void CheckCancelEngagement()
        {
            // Cancelling an engagement appears for any fiancé or fiancée, with no age or area
            // condition.
            if(m_Parent.CurrentPlayer.Appellation != EnumAppellation.Fiance && m_Parent.CurrentPlayer.Appellation != EnumAppellation.Fiancee)
                return;

            Button cancelEngagementObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            cancelEngagementObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_CancellationOfEngagement");
            cancelEngagementObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.CancelEngagement]");
            cancelEngagementObj.onClick.RemoveAllListeners();
            cancelEngagementObj.AddListenerWithAudio(WrapInteractionButtonClick(OnCancelEngagementClick));
        }
        /// <summary>
        /// 求婚
        /// </summary>
        private void CheckPropose()
        {
            // A proposal is offered to any boyfriend or girlfriend. The outcome is decided in
            // `OnProposeClick`.
            if(m_Parent.CurrentPlayer.Appellation != EnumAppellation.Boyfriend && m_Parent.CurrentPlayer.Appellation != EnumAppellation.Girlfriend)
                return;

            Button proposeObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            proposeObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_Propose");
            proposeObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.Propose]");
            proposeObj.onClick.RemoveAllListeners();
            proposeObj.AddListenerWithAudio(WrapInteractionButtonClick(OnProposeClick));
        }
        /// <summary>
        /// 筹备婚礼
        /// </summary>
        private void CheckWeddingPlan()
        {
            // Wedding planning needs an engagement plus the age thresholds below.
            if (m_Parent.CurrentPlayer.Appellation != EnumAppellation.Fiance && m_Parent.CurrentPlayer.Appellation != EnumAppellation.Fiancee)
                return;
            // The limits are swapped by role. With a fiancé, he must be 22 or older and the player
            // 20 or older. With a fiancée, she must be 20 or older and the player 22 or older. For
            // example, a 21-year-old fiancé hides the button even with an older player.
            if (m_Parent.CurrentPlayer.Appellation == EnumAppellation.Fiance)
            {
                if (m_Parent.CurrentPlayer.Age.Value < 22 || LifePlayer.SelfPlayer.Age.Value < 20)
                    return;
            }
            else if (m_Parent.CurrentPlayer.Appellation == EnumAppellation.Fiancee)
            {
                if (m_Parent.CurrentPlayer.Age.Value < 20 || LifePlayer.SelfPlayer.Age.Value < 22)
                    return;
            }
            
            Button weddingPlanObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            weddingPlanObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_Marry");
            weddingPlanObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.Marrige]");
            weddingPlanObj.onClick.RemoveAllListeners();
            // Opens the wedding planning panel through the open-panel listener.
            weddingPlanObj.AddOpenPanelButtonListener(WrapInteractionButtonClick(OnWeddingPlanClick));
        }
        
        /// <summary>
        /// 离婚分手
        /// </summary>
        private void CheckBreakUp()
        {
            // Break-up applies to boyfriend and girlfriend only. Spouses use
            // `CheckDivorceAndSeparation`.
            if (m_Parent.CurrentPlayer.Appellation != EnumAppellation.Boyfriend &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Girlfriend)
                return;
            
            Button breakUpObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            breakUpObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_BreakUp");
            breakUpObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.BreakUp]");
            breakUpObj.onClick.RemoveAllListeners();
            breakUpObj.AddListenerWithAudio(WrapInteractionButtonClick(OnBreakUpClick));
        }
        
        /// <summary>
        /// 生孩子
        /// </summary>
        private void CheckHaveBaby()
        {
            // Having a baby is offered to a husband or wife. The area and capacity conditions are
            // checked on click in `OnHaveBabyClick`.
            if (m_Parent.CurrentPlayer.Appellation != EnumAppellation.Husband &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Wife)
                return;
            
            Button haveBabyObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            haveBabyObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_Born");
            haveBabyObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.GiveBaby]");
            haveBabyObj.onClick.RemoveAllListeners();
            haveBabyObj.AddListenerWithAudio(WrapInteractionButtonClick(OnHaveBabyClick));
        }
        
        /// <summary>
        /// 离婚签字
        /// </summary>
        private void CheckDivorceAndSeparation()
        {
            // Divorce is offered to a husband or wife. It reuses the cancel-engagement icon.
            if (m_Parent.CurrentPlayer.Appellation != EnumAppellation.Husband &&
                m_Parent.CurrentPlayer.Appellation != EnumAppellation.Wife)
                return;
            
            Button divorceObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            divorceObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_CancellationOfEngagement");
            divorceObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.Divorce]");
            divorceObj.onClick.RemoveAllListeners();
            divorceObj.AddListenerWithAudio(WrapInteractionButtonClick(OnDivorceMarriage));
        }
        
        /// <summary>
        /// 家庭属性
        /// </summary>
        private void CheckFamilyProperty()
        {
            
        }

        /// <summary>
        /// 告白
        /// </summary>
        private void CheckConfession()
        {
            // A confession needs a friend of the opposite gender, both people single, and both
            // aged 18 or older.
            if (m_Parent.CurrentPlayer.Gender != LifePlayer.SelfPlayer.Gender && 
                m_Parent.CurrentPlayer.Appellation == EnumAppellation.Friend &&
                LifePlayer.SelfPlayer.IsSingle() &&
                m_Parent.CurrentPlayer.IsSingle() &&
                m_Parent.CurrentPlayer.Age.Value >= 18 &&
                LifePlayer.SelfPlayer.Age.Value >= 18)
            {
                Button confessionObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
                confessionObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_Confession");
                confessionObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.confession]");
                confessionObj.onClick.RemoveAllListeners();
                confessionObj.AddListenerWithAudio(WrapInteractionButtonClick(OnConfessionClick));
            }
        }

        /// <summary>
        /// 绝交
        /// </summary>
        private void CheckBreakOff()
        {
            // Breaking off is offered only for people with the friend appellation.
            if (m_Parent.CurrentPlayer.Appellation != EnumAppellation.Friend) 
                return;
            
            Button breakOffObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            breakOffObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_BreakOffRelations");
            breakOffObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Loc.GS("[InfoUIGroupLogic.breakUp]");
            breakOffObj.onClick.RemoveAllListeners();
            breakOffObj.AddListenerWithAudio(WrapInteractionButtonClick(OnBreakOffClick));
        }

        /// <summary>
        /// 悼念
        /// </summary>
        private void CheckMourn()
        {
            // Only the dead get a mourn button. `GenerateInteractOption` then returns right after
            // this call, so it is their only button.
            if(!m_Parent.CurrentPlayer.IsDead)
                return;
            
            Button breakOffObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            breakOffObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_BreakOffRelations");
            breakOffObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "悼念";
            breakOffObj.onClick.RemoveAllListeners();
            breakOffObj.AddListenerWithAudio(WrapInteractionButtonClick(OnMournClick));
        }

        /// <summary>
        /// 询问经济状况
        /// </summary>
        private void CheckEconomicSituation()
        {
            // Asking about finances is offered to romantic partners: boyfriend or girlfriend,
            // fiancé or fiancée, husband or wife.
            if(m_Parent.CurrentPlayer.Appellation != EnumAppellation.Boyfriend && 
               m_Parent.CurrentPlayer.Appellation != EnumAppellation.Girlfriend &&
               m_Parent.CurrentPlayer.Appellation != EnumAppellation.Fiance && 
               m_Parent.CurrentPlayer.Appellation != EnumAppellation.Fiancee && 
               m_Parent.CurrentPlayer.Appellation != EnumAppellation.Wife &&
               m_Parent.CurrentPlayer.Appellation != EnumAppellation.Husband)
                return;

            Button economicSituationObj = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            economicSituationObj.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_BreakOffRelations");
            economicSituationObj.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "询问经济状况";
            economicSituationObj.onClick.RemoveAllListeners();
            economicSituationObj.AddListenerWithAudio(WrapInteractionButtonClick(OnEconomicSituationClick));
        }

        /// <summary>
        /// Maps the person's current grade to a localized schooling level. Grades 1–6 map to
        /// primary, junior 1–3 to middle school, and senior years including the repeat year to high
        /// school.
        /// </summary>
        private string GetDiploma()
        {
            switch (m_Parent.CurrentPlayer.CurrentGrade)
            {
                case EnumGrade.PreSchool:
                    return Loc.GS("[InfoUIGroupLogic.noDiploma]");
                case EnumGrade.Grade_1:
                case EnumGrade.Grade_2:
                case EnumGrade.Grade_3:
                case EnumGrade.Grade_4:
                case EnumGrade.Grade_5:
                case EnumGrade.Grade_6:
                    return Loc.GS("[InfoUIGroupLogic.primarySchool]");
                case EnumGrade.Junior_1:
                case EnumGrade.Junior_2:
                case EnumGrade.Junior_3:
                    return Loc.GS("[InfoUIGroupLogic.middleSchool]");
                case EnumGrade.Senior_1:
                case EnumGrade.Senior_2:
                case EnumGrade.Senior_3:
                case EnumGrade.Senior_Repeat:
                    return Loc.GS("[InfoUIGroupLogic.highSchool]");
                // College and any grade not listed above, including values added to the enum
                // later, fall through to the university string.
                case EnumGrade.College:
                default:
                    return Loc.GS("[InfoUIGroupLogic.university]");
            }
        }

        /// <summary>
        /// Wraps a click handler with the shared rules for interaction buttons and returns a new
        /// delegate, leaving the original callback unchanged.
        /// </summary>
        private System.Action WrapInteractionButtonClick(System.Action clickCB)
        {
            return () =>
            {
                // A jailed player gets a prison-styled notice and the wrapped action is never
                // called.
                if (LifePlayer.SelfPlayer.IsPrisoner())
                {
                    var prisonDialog = DialogFactory.Dialog(EnumDialogType.OneButton, EnumDialogStyle.PrisionCareerPanel);
                    prisonDialog.SetTitle("监狱");
                    prisonDialog.AddText("你现在身处牢狱之中，无法与亲友互动");
                    prisonDialog.Show();
                    return;
                }
                
                // Records a generic NPC-interaction behaviour before the action runs. This happens
                // on every allowed click, even when the action then reports it was already done
                // this year.
                Life.CurrentLife.TriggerBehavior(Life.NPCInteractiveed);
                
                // The null-conditional call allows a null callback, in which case only the
                // behaviour is recorded.
                clickCB?.Invoke();
            };
        }

        /// <summary>
        /// Disables the property button before opening the window so repeated taps cannot open it
        /// twice. The button is handed to the parent, which receives it along with the request.
        /// </summary>
        private void OnButtonPropertyClick()
        {
            // Nothing here re-enables the button.
            m_BtnPropertyButton.enabled = false;
            m_Parent.OpenPropertyWindow(m_BtnPropertyButton);
        }
        
        /// <summary>
        /// 棋牌邀请
        /// </summary>
        private void OnCardGameClick()
        {
            // Opens the card table panel with the current person as its subject.
            CoreHotFix.UI.Open<CardTablePanel>(OpenMode.TopSwitch, m_Parent.CurrentPlayer, (panel) => { });
        }
        
        /// <summary>
        /// Decides whether the invited person comes, in two stages. A positive `num` or `isRefuse`
        /// leads to a travel call with a fare check. Otherwise the person turns the invitation down
        /// without any travel call.
        /// </summary>
        private void OnInviteToComehereClick()
        {
            LifePlayer travelPlayer = m_Parent.CurrentPlayer;
            string eventStr = string.Format("InviteToComehere_{0}", m_Parent.CurrentPlayer.ID);
            // The repeat guard applies only while `DebugClose` is true. With debug enabled, a
            // person can be invited again and again.
            if (Life.CurrentLife.IsBehaviorTriggered(eventStr) && CustomHelper.DebugClose == true)
            {
                DialogObject dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog1.SetTitle("邀请前来");
                dialog1.AddText("今年已经邀请过" + travelPlayer.GetAppellationName() + "了");
                dialog1.Show();
                return;
            }
            // The marker is set before the outcome is known, so a refusal or a failed fare check
            // still uses up the invitation.
            Life.CurrentLife.TriggerBehavior(eventStr);
            // `num` stays 0 unless a branch below raises it. It is passed to `BeInvitedToTravel`
            // together with the refusal flag.
            int num = 0;
            //是否拒绝
            bool isRefuse = false;
            // Draws the refusal weight up front, though only the partner branch reads it.
            IFixedRandom commonWork = App.Make<IFixedRandom>();
            int refuseWeight = commonWork.Range(0, 100, false);
            // Fathers and mothers skip every branch, leaving `num` at 0, so they always reach the
            // plain refusal message at the end.
            if (travelPlayer.Appellation != EnumAppellation.Father && travelPlayer.Appellation != EnumAppellation.Mother)
            {
                if (travelPlayer.Appellation == EnumAppellation.Grandfather || travelPlayer.Appellation == EnumAppellation.Grandmother || travelPlayer.Appellation == EnumAppellation.MaternalGrandfather || travelPlayer.Appellation == EnumAppellation.MaternalGrandmother)
                {
                    // Grandparents come with a count of 1 at favour 70 or more, and refuse
                    // outright below that.
                    num = travelPlayer.Favorability.Value < 70 ? 0 : 1;
                }
                else if (travelPlayer.Appellation == EnumAppellation.Friend && travelPlayer.EmotionalState != EnumEmotionalState.Single)
                {
                    // Only friends who are not single reach this branch. Favour from 60 to 80
                    // gives 1, above 80 gives a random value, and below 60 stays 0. Single friends
                    // match no branch and refuse.
                    if(travelPlayer.Favorability.Value >= 60&& travelPlayer.Favorability.Value <= 80)
                        num = 1;
                    if (travelPlayer.Favorability.Value > 80)
                        num = commonWork.Range(1, 2, false);
                }
                else if (travelPlayer.Appellation == EnumAppellation.Wife || travelPlayer.Appellation == EnumAppellation.Husband || travelPlayer.Appellation == EnumAppellation.Boyfriend || travelPlayer.Appellation == EnumAppellation.Girlfriend)
                {
                    // For partners, a weight above 10 and up to 30 gives a random count, and a
                    // weight above 30 sets `isRefuse`. A weight of 10 or less keeps `num` at 0 and
                    // leads to the plain refusal.
                    if (refuseWeight > 10 && refuseWeight <= 30)
                        num = commonWork.Range(1, 3, false);
                    else if (refuseWeight > 30)
                        isRefuse = true;
                }
                //子孙辈
                else if (travelPlayer.Appellation == EnumAppellation.Son || travelPlayer.Appellation == EnumAppellation.Daughter || travelPlayer.Appellation == EnumAppellation.Granddaughter || travelPlayer.Appellation == EnumAppellation.Grandson)
                {
                    // Children and grandchildren with favour 60–80 get a random count. Below 60
                    // they keep 0 and refuse.
                    if (travelPlayer.Favorability.Value >= 60 && travelPlayer.Favorability.Value <= 80)
                        num = commonWork.Range(1, 3, false);

                    if (travelPlayer.Favorability.Value > 80)
                    {
                        // Above 80 favour, a probability check with base 45 decides between a
                        // higher random count and the `isRefuse` branch.
                        if (CustomHelper.SatisfyProbility((float)CustomHelper.YouXiaoJiaoDaoPossibility(45), false))
                            num = commonWork.Range(2, 3);
                        else
                            isRefuse = true;
                    }

                }
            }

            // Both acceptance and the `isRefuse` path need the fare check and call
            // `BeInvitedToTravel`. The refusal flag only changes the answer text to `InqorNow`
            // instead of `AcceptNow`.
            if (num > 0 || isRefuse == true)
            {
                 LifeCityDefinition currentCityDefinition1 = travelPlayer.CurrentCityDefinition;
                 LifeCityDefinition currentCityDefinition2 = LifePlayer.SelfPlayer.CurrentCityDefinition;
                 // The fare comes from the distance between the two cities' coordinates: divided
                 // by 1000, truncated to an integer, multiplied by 3.7, then truncated again. For
                 // example, 1,234,567 becomes 1234, then 4565.8, then a fare of 4565.
                 int distance = (int) ((int)(CustomHelper.GetDistance((double)currentCityDefinition1.LatitudeLongitudea.x, (double) currentCityDefinition1.LatitudeLongitudea.y, (double) currentCityDefinition2.LatitudeLongitudea.x, (double) currentCityDefinition2.LatitudeLongitudea.y) / 1000.0) * 3.7);
                 // The invitee pays from their own money. With `DebugClose` false, the check is
                 // skipped.
                 if (travelPlayer.Money.Value >= distance || CustomHelper.DebugClose == false)
                 {
                    // The fare, the refusal flag and `num` are all handed to `BeInvitedToTravel`,
                    // which carries out the travel outcome.
                    LifePlayer.BeInvitedToTravel(travelPlayer, LifePlayer.SelfPlayer, distance,  isRefuse,  num);
                    // The answer text is picked for the current person and then has its `{0}` and
                    // `{1}` placeholders filled by `HandleDesc`.
                    string routeDesc = descDatabase.RelationshipInteraction.GetInviteDesc(m_Parent.CurrentPlayer, isRefuse ?  EnumInviteAnswer.InqorNow : EnumInviteAnswer.AcceptNow);
                    routeDesc = HandleDesc(routeDesc);
                    DialogObject dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
                    dialog1.SetTitle("邀请前来");
                    dialog1.AddText(routeDesc, closeDialogIcon: true);
                    dialog1.Show();
                    RefreshInteractionAndRelaPanel();
                }
                else
                {
                    DialogObject dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
                    dialog1.SetTitle("邀请前来");
                    dialog1.AddText(travelPlayer.GenderProxy + "的积蓄暂时负担不起车票费用，所以拒绝了你");
                    dialog1.Show();
                }
            }
            else
            {
                // Reached when `num` is 0 and `isRefuse` is false. No travel call is made and only
                // the refusal text is shown.
                string routeDesc = descDatabase.RelationshipInteraction.GetInviteDesc(m_Parent.CurrentPlayer, EnumInviteAnswer.RefuseNow);
                routeDesc = HandleDesc(routeDesc);
                DialogObject dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog1.SetTitle("邀请前来");
                dialog1.AddText(routeDesc, closeDialogIcon: true);
                dialog1.Show();
            }
        }
        
        /// <summary>
        /// Runs a visit, or a paid phone call when the two live in different areas. The daily
        /// marker is set only after the interaction succeeds.
        /// </summary>
        private void OnCloseToClick(bool sameArea)
        {
            string title = sameArea ? Loc.GS("[InfoUIGroupLogic.closeTo]") : "打电话";
            string str;
            // Already done: the message wording depends on the area, and the method returns before
            // any cost or effect.
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("CloseTo_{0}", m_Parent.CurrentPlayer.ID)))
            {
                str = sameArea
                    ? string.Format(Loc.GS("[InfoUIGroupLogic.hadCloseToFormat]"),
                        m_Parent.CurrentPlayer.GetAppellationAndName())
                    : "今年已经给" + m_Parent.CurrentPlayer.GetAppellationAndName() + "打过电话了";
                var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(title);
                dialog.AddText(str);
                dialog.Show();
                return;
            }

            // A remote contact without a phone is blocked. The dialog offers a shortcut to the
            // digital store, and the marker is not set, so the player can try again after buying a
            // phone.
            if (!sameArea && !Life.CurrentLife.IsEquipDigitalItem(EnumDigitalItem.MobilePhone))
            {
                var dialog = DialogFactory.Dialog(EnumDialogType.Perssion);
                dialog.SetTitle(title);
                dialog.AddText(string.Format("你和{0}身处不同地区,没有办法和{1}交流,或许可以去数码店购买一个手机试试",
                    m_Parent.CurrentPlayer.GetAppellationAndName(), m_Parent.CurrentPlayer.GenderProxy));
                // The shortcut repeats the village store-data check from `CheckChildCloth`, this
                // time looking for a digital shop before opening the store.
                dialog.AddOption("去数码商店",
                    () =>
                    {
                        if (LifePlayer.SelfPlayer.CurrentCityLevel == EnumCityLevel.VILLAGE)
                        {
                            List<EnumActivitiesType> result = Life.CurrentLife
                                    .GetTriggerBehaviorUserData(
                                        "YearsVillageStoreData" + LifePlayer.SelfPlayer.CurrentCityName) as
                                List<EnumActivitiesType>;
                            if (result == null || !result.Contains(EnumActivitiesType.DigitalShop))
                            {
                                DialogObject dialog5 = DialogFactory.Dialog(EnumDialogType.OneButton);
                                dialog5.SetTitle(title);
                                dialog5.AddText("今年当地无数码店！");
                                dialog5.Show();
                                return;
                            }
                         }
                         CoreHotFix.UI.Open<Store3CPanel>(OpenMode.TopSwitch, null,
                            (panel) => { });
                    });
                dialog.AddOption(Constant.LocStr.LetMeThink, null);
                dialog.Show();
                return;
            }

            // Remote calls cost 10. The balance check stops the player below 10, and at exactly 10
            // the call goes through and leaves 0.
            if (!sameArea)
            {
                if (LifePlayer.SelfPlayer.Money.Value < 10L)
                {
                    var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                    dialog.SetTitle(title);
                    dialog.AddText("你的钱不足以支付10元电话费用");
                    dialog.Show();
                    return;
                }

                // The charge and the bill record are made together so the ledger matches the money
                // change.
                LifePlayer.SelfPlayer.MoneyModifyEvent(-10L);
                Life.CurrentLife.RecordBill(EnumBillEntry.Phone, -10L, false);
            }

            // The visit description may be null. When it is, a fixed fallback line is shown and no
            // stat results are applied.
            RelationshipActionDescription closeDesc = descDatabase.GetCloseDesc(m_Parent.CurrentPlayer);

            // An empty call description is replaced by a fixed fallback template that `HandleDesc`
            // still fills.
            string callDesc = descDatabase.RelationshipInteraction.GetCallDesc(m_Parent.CurrentPlayer);
            if (string.IsNullOrEmpty(callDesc))
            {
                callDesc = "你和{0}通了电话，随便聊了聊";
            }

            // A visit uses the visit description's message, and a call uses the call text. Only
            // visit results change stats below, so a phone call only shows text.
            str = HandleDesc(sameArea ? (closeDesc != null ? closeDesc.Message : "你和{0}随便聊了聊") : callDesc);
            var dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
            dialog1.SetTitle(title);
            dialog1.AddText(str, closeDialogIcon: true);
            dialog1.Show();
            // Applies the stat changes attached to the drawn visit description to the person.
            if (closeDesc != null)
            {
                LifePlayer.CommonInteraction(m_Parent.CurrentPlayer, closeDesc.Results);
            }

            Life.CurrentLife.TriggerBehavior(string.Format("CloseTo_{0}", m_Parent.CurrentPlayer.ID));
        }

        /// <summary>
        /// The same yearly-marker pattern as the other handlers, but for play.
        /// </summary>
        private void OnPlayClick()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("PlayWith_{0}", m_Parent.CurrentPlayer.ID)))
            {
                var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Constant.LocStr.PlayWith);
                dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.hadPlayWithFormat]"),
                    m_Parent.CurrentPlayer.GetAppellationDescribe()));
                dialog.Show();
                return;
            }

            // Unlike `OnCloseToClick`, no null check is made on the drawn description. Its message
            // and results are used directly.
            RelationshipActionDescription playDesc = descDatabase.GetPlayDesc(m_Parent.CurrentPlayer);
            string str = HandleDesc(playDesc.Message);
            var dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
            dialog1.SetTitle(Constant.LocStr.PlayWith);
            dialog1.AddText(str, closeDialogIcon: true);
            dialog1.Show();
            LifePlayer.CommonInteraction(m_Parent.CurrentPlayer, playDesc.Results);
            // The marker goes on after the results are applied, so the next attempt hits the
            // already-done dialog.
            Life.CurrentLife.TriggerBehavior(string.Format("PlayWith_{0}", m_Parent.CurrentPlayer.ID));
        }

        /// <summary>
        /// Chats with a friend or lover in person, or by phone when they are remote. Favour changes
        /// are applied here directly rather than through description results.
        /// </summary>
        private void OnChatsClick(bool sameArea)
        {
            // The remote already-called text has a single `{0}`, filled with the full name in the
            // check below.
            string str = sameArea ? Loc.GS("[InfoUIGroupLogic.hadChatWithFormat]") : "今年已经给{0}打过电话了";
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("ChatWith_{0}", m_Parent.CurrentPlayer.ID)))
            {
                var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.chatWith]"));
                dialog.AddText(string.Format(str, m_Parent.CurrentPlayer.FullName));
                dialog.Show();
                return;
            }

            // The in-person description is fetched even when the phone check below then aborts.
            string desc = descDatabase.GetChatDesc(m_Parent.CurrentPlayer).Message;
            // The no-phone flow matches `OnCloseToClick`, including the village digital-shop
            // check, and also returns without setting the marker.
            if (!sameArea && !Life.CurrentLife.IsEquipDigitalItem(EnumDigitalItem.MobilePhone))
            {
                var dialog = DialogFactory.Dialog(EnumDialogType.Perssion);
                dialog.SetTitle("打电话");
                dialog.AddText(string.Format("你和{0}身处不同地区,没有办法和{1}交流,或许可以去数码店购买一个手机试试",
                    m_Parent.CurrentPlayer.GetAppellationAndName(), m_Parent.CurrentPlayer.GenderProxy));
                dialog.AddOption("去数码商店", () =>
                {
                    if (LifePlayer.SelfPlayer.CurrentCityLevel == EnumCityLevel.VILLAGE)
                    {
                        var result = Life.CurrentLife
                                .GetTriggerBehaviorUserData(
                                    "YearsVillageStoreData" + LifePlayer.SelfPlayer.CurrentCityName) as
                            List<EnumActivitiesType>;
                        if (result == null || !result.Contains(EnumActivitiesType.DigitalShop))
                        {
                            var dialog5 = DialogFactory.Dialog(EnumDialogType.OneButton);
                            dialog5.SetTitle("打电话");
                            dialog5.AddText("今年当地无数码店！");
                            dialog5.Show();
                            return;
                        }
                     }
                    CoreHotFix.UI.Open<Store3CPanel>(OpenMode.TopSwitch, null,
                            (panel) => { });
                });
                dialog.AddOption(Constant.LocStr.LetMeThink, null);
                dialog.Show();
                return;
            }

            // Remote chats replace the in-person text with a call description before display.
            if (!sameArea)
            {
                desc = descDatabase.RelationshipInteraction.GetCallDesc(m_Parent.CurrentPlayer);
            }

            //针锋相向天赋：相处好感度
            if (Life.CurrentLife.TalentValue.SpecialZhenFengXiangXiang == true)
            {
                DebugDev.LogError("触发针锋相向天赋");
                // With this talent, every chat becomes an argument. A random line from the argue
                // list has only `{0}` filled in.
                string randomCtx = CustomHelper.GetRandomElement(descDatabase.ZhenFengArgueDescList, null, true);
                randomCtx = randomCtx.Replace("{0}", m_Parent.CurrentPlayer.GetAppellationName());
                DialogObject dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog1.SetTitle(Loc.GS("[InfoUIGroupLogic.chatWith]"));
                dialog1.AddText(randomCtx, closeDialogIcon: true);
                // The effects are deferred until the dialog is destroyed, so the favour and mood
                // changes land after the player dismisses the text.
                dialog1.Show().SetCustomAcitonOnDialogDestroy(() =>
                {
                    // Favour falls by a random amount in the 3 to 10 range, and mood then rises by
                    // another draw in the 3 to 5 range.
                    int value1 = App.Make<IFixedRandom>().Range(3, 10, true);
                    LifeEventHelper.ModifyPropertyValueEvent(m_Parent.CurrentPlayer, nameof(m_Parent.CurrentPlayer.Favorability), -value1, -value1);
                    value1 = App.Make<IFixedRandom>().Range(3, 5, true);
                    LifeEventHelper.ModifyPropertyValueEvent(m_Parent.CurrentPlayer, nameof(m_Parent.CurrentPlayer.Mood), value1, value1);
                    CustomHelper.DouChouShanGanEvent();
                });                
            }
            else
            {
                // A normal chat shows its text and immediately raises favour by a small random
                // amount.
                var dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog1.SetTitle(Loc.GS("[InfoUIGroupLogic.chatWith]"));
                dialog1.AddText(HandleDesc(desc), closeDialogIcon: true);
                dialog1.Show();

                int value1 = App.Make<IFixedRandom>().Range(3, 5, true);

                //甜言蜜语天赋好感度加成
                ObscuredInt dibaoValue = Life.CurrentLife.TalentValue.SpecialTianYanMiYu.AddFavorPercent;
                // A non-zero talent percentage scales the gain, with truncation toward zero. For
                // example, 4 with 50 becomes 4 × 1.5 = 6, and 3 with 25 becomes 3.75, which is
                // stored as 3.
                if (dibaoValue != 0)
                {
                    value1 = (int)(value1 * (1f + ((int)dibaoValue / 100f)));
                    DebugDev.LogError($"触发甜言蜜语天赋：好感度加成{(1f + ((int)dibaoValue / 100f))}");
                }

                LifeEventHelper.ModifyPropertyValueEvent(m_Parent.CurrentPlayer, nameof(m_Parent.CurrentPlayer.Favorability), value1, value1);
                CustomHelper.DouChouShanGanEvent();
            }
            

            // Set on both the argue and the normal path, so only one chat per marker period is
            // possible.
            Life.CurrentLife.TriggerBehavior(string.Format("ChatWith_{0}", m_Parent.CurrentPlayer.ID));
        }

        /// <summary>
        /// Asks a parent for pocket money. The amount and the transfer come from
        /// `RequestPocketMoney`, and a result of 0 means refusal.
        /// </summary>
        private void OnAskMoneyClick()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("AskMoneyFrom_{0}", m_Parent.CurrentPlayer.ID)))
            {
                var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.askMoney]"));
                dialog.AddText(Loc.GS("[InfoUIGroupLogic.hadAskMoney]"));
                dialog.Show();
                return;
            }

            int requestPocketMoney = LifePlayer.RequestPocketMoney(m_Parent.CurrentPlayer);
            // On refusal, a random failure line is picked from the entries whose self and other
            // age ranges both contain the current ages, then formatted with the parent's
            // appellation.
            if (requestPocketMoney == 0)
            {
                string str = string.Format(CustomHelper.GetRandomElement(
                        DatabaseSet.GetDatabase<DescriptionDatabase>().RequestMoneyFailed.FindAll(d =>
                            d.SelfAgeRange.IsInRange(LifePlayer.SelfPlayer.Age.Value) &&
                            d.OtherAgeRange.IsInRange(m_Parent.CurrentPlayer.Age.Value))).Description,
                    m_Parent.CurrentPlayer.GetAppellationDescribe());
                var dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog1.SetTitle(Loc.GS("[InfoUIGroupLogic.askMoney]"));
                dialog1.AddText(str, closeDialogIcon: true);
                dialog1.Show();
            }
            else
            {
                var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.askMoney]"));
                dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.askMoneySuccessFormat]"),
                    m_Parent.CurrentPlayer.GetAppellationDescribe(), CustomHelper.MoneyFormat(requestPocketMoney)), closeDialogIcon: true);
                dialog.Show();
            }
            
            // The marker is set for both success and refusal, so a refused request cannot be
            // retried.
            Life.CurrentLife.TriggerBehavior(string.Format("AskMoneyFrom_{0}", m_Parent.CurrentPlayer.ID));
        }

        /// <summary>
        /// Opens the gift panel with the current person as its subject. The gift logic lives in
        /// that panel.
        /// </summary>
        private void OnGiveGiftClick()
        {
            CoreHotFix.UI.Open<GiveGiftPanel>(OpenMode.TopSwitch, m_Parent.CurrentPlayer, panel => { });
        }

        /// <summary>
        /// Gives money in person or by remittance. The amount is picked in a count control, and a
        /// remittance adds a fee of one tenth.
        /// </summary>
        private void OnGiveMoneyClick(bool isSameArea)
        {
            // The balance must be strictly above 100. A player with exactly 100 sees the
            // not-enough message.
            if (LifePlayer.SelfPlayer.Money.Value > 100L)
            {
                // The marker is per person, so money can go to several different people in the
                // same period.
                string giveMoneyEvent = string.Format("GiveMoneyThisYear_{0}", m_Parent.CurrentPlayer.ID);
                if (Life.CurrentLife.IsBehaviorTriggered(giveMoneyEvent))
                {
                    var dialog1 = DialogFactory.Dialog(EnumDialogType.Perssion);
                    dialog1.SetTitle(Loc.GS("[InfoUIGroupLogic.giveMoney]"));
                    dialog1.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.hadGiveMoneyFormat]"), m_Parent.CurrentPlayer.GetAppellationDescribe() + m_Parent.CurrentPlayer.FullName));
                    dialog1.AddOption(Constant.LocStr.OK, null);
                    dialog1.Show();
                    return;
                }
                
                // Starting amount for the count control. The control also gets 100 and the
                // player's balance.
                long money = 100;
                // Builds the confirm dialog fluently. `AddCountControl` hands back its animation
                // data through `out`, and the OK handler reads the chosen value from its text.
                var dialog = DialogFactory.Dialog(EnumDialogType.Perssion)
                    .SetTitle(Loc.GS("[InfoUIGroupLogic.giveMoney]"))
                    .AddText(string.Format(Loc.GS("[InfoUIGroupLogic.giveMoneyFormat]"),
                        m_Parent.CurrentPlayer.GetAppellationDescribe()))
                    .AddCountControl(money, 100, LifePlayer.SelfPlayer.Money.Value, a => { }, out var controlAnimationData);
                // This early parse is replaced by the parse inside the OK handler, which reads the
                // value at confirm time.
                money = long.Parse(controlAnimationData.Value.text);
                dialog.AddOption(Constant.LocStr.OK, () =>
                    {   
                        // The amount is parsed from the control's displayed text when OK is
                        // pressed. The text must therefore stay a plain integer string.
                        money = long.Parse(controlAnimationData.Value.text);
                        // Remote giving adds a fee of money / 10 by integer division. For example,
                        // 1234 gives a fee of 123, and 1250 gives 125. In person the fee is 0.
                        long wireTransferenceFee = isSameArea ? 0 : money / 10;
                        LifePlayer.GiveMoney(m_Parent.CurrentPlayer, money, wireTransferenceFee);
                        // The marker is set only after confirmation. Choosing "let me think"
                        // leaves the person open to another attempt.
                        Life.CurrentLife.TriggerBehavior(giveMoneyEvent);
                        string desc = string.Format(
                            descDatabase.RelationshipInteraction.GetGiveMoneyDesc(m_Parent.CurrentPlayer),
                            m_Parent.CurrentPlayer.GetAppellationDescribe(), CustomHelper.MoneyFormat(money));
                        // The fee line is appended only when a fee was charged.
                        if (wireTransferenceFee != 0)
                        {
                            desc += "\n" + "汇款手续费：" + CustomHelper.MoneyFormat(wireTransferenceFee) + "元";
                        }
                        var dialog2 = DialogFactory.Dialog(EnumDialogType.OneButton);
                        dialog2.SetTitle(Loc.GS("[InfoUIGroupLogic.giveMoney]"));
                        dialog2.AddText(desc, closeDialogIcon: true);
                        dialog2.Show();
                    })
                    .AddOption(Constant.LocStr.LetMeThink, null)
                    .Show();
            }
            else
            {
                var dialog2 = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog2.SetTitle(Loc.GS("[InfoUIGroupLogic.giveMoney]"));
                dialog2.AddText(Loc.GS("[InfoUIGroupLogic.notEnoughMoneyToGiveFormat]"));
                dialog2.Show();
            }
        }

        /// <summary>
        /// Hands the chosen trainings to the parent's train window. The `isSignArtClass` flag set
        /// by the caller tells that window which mode it is in.
        /// </summary>
        private void OnTrainClick(List<LifePlayer.DoingFamilyTrainingThing> things)
        {
            m_Parent.OpenTrainWindow(things);
        }

        /// <summary>
        /// Builds the matchmaking candidates: five calls to `GetPlayerForMarriage`, then the child
        /// appended as the sixth and last entry.
        /// </summary>
        private void ShowUrgeChildLoveUI()
        {
            List<LifePlayer> players = new List<LifePlayer>(5);
            for (int i = 0; i < 5; i++)
            {
                players.Add(m_Parent.CurrentPlayer.GetPlayerForMarriage());
            }

            // The child is always the last item, at index 5. The matchmaking panel receives the
            // list in this order.
            players.Add(m_Parent.CurrentPlayer);

            CoreHotFix.UI.Open<MatchmakingCornerHelpPanel>(OpenMode.TopSwitch, players, panel => { });
        }

        /// <summary>
        /// Allows matchmaking once per period, plus one extra attempt unlocked through the ad
        /// option.
        /// </summary>
        private void OnUrgeChildLoveClick()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("UrgeChildLoveTo_{0}", m_Parent.CurrentPlayer.ID)))
            {
                // Both markers set means the free attempt and the ad attempt are both used, and
                // only a notice is shown.
                if (Life.CurrentLife.IsBehaviorTriggered(string.Format("UrgeLoveAD_{0}", m_Parent.CurrentPlayer.ID)))
                {
                    var dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
                    dialog1.SetTitle("安排相亲");
                    dialog1.AddText(string.Format("今年已经安排过{0}相亲了，明年再看情况安排吧", m_Parent.CurrentPlayer.FullName));
                    dialog1.Show();
                    return;
                }
                else
                {
                    var dialog1 = DialogFactory.Dialog(EnumDialogType.Perssion);
                    dialog1.SetTitle("安排相亲");
                    dialog1.AddText(string.Format("是否再次安排{0}相亲？", m_Parent.CurrentPlayer.FullName));

                    // Watching the ad clears the base marker, sets the ad marker and opens
                    // matchmaking. This is the one path that can reach `ShowUrgeChildLoveUI` a
                    // second time.
                    dialog1.AddAdOption("再次安排", "子女相亲", () =>
                    {
                        Life.CurrentLife.ClearTirggerBehavior(string.Format("UrgeChildLoveTo_{0}",
                            m_Parent.CurrentPlayer.ID));
                        Life.CurrentLife.TriggerBehavior(string.Format("UrgeLoveAD_{0}", m_Parent.CurrentPlayer.ID));
                        ShowUrgeChildLoveUI();
                    });
                    dialog1.AddOption(Constant.LocStr.LetMeThink, null);
                    dialog1.Show();
                    
                    return;
                }
            }

            // This method reads the base `UrgeChildLoveTo_` marker and clears it, but never sets
            // it itself. The first click simply opens matchmaking.
            ShowUrgeChildLoveUI();
        }

        /// <summary>
        /// Urges a child in the `Loved` state to have a baby. `ChildBirth` decides the result, and
        /// the dialog text depends on it.
        /// </summary>
        private void OnUrgeHaveBabyClick()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("UrgeHaveBabyTo_{0}", m_Parent.CurrentPlayer.ID)))
            {
                var dialog8 = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog8.SetTitle(Loc.GS("[InfoUIGroupLogic.urgeHaveBaby]"));
                dialog8.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.hadUrgeHaveBabyThisYearFormat]"), m_Parent.CurrentPlayer.FullName));
                dialog8.Show();
                return;
            }
            DialogObject dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
            dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.urgeHaveBaby]"));
            // Each known result adds one text. Only success reloads the relationship panel, where
            // the new grandchild would appear.
            switch (LifePlayer.ChildBirth(m_Parent.CurrentPlayer))
            {
                case LifePlayer.EnumChildBirthResult.statusNotComplete:
                    dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.nowillToHaveBabyFormat]"), m_Parent.CurrentPlayer.FullName), closeDialogIcon: true);
                    break;
                case LifePlayer.EnumChildBirthResult.success:
                    dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.urgeHaveBabySuccessFormat]"), m_Parent.CurrentPlayer.FullName), closeDialogIcon: true);
                    CoreHotFix.UI.SendUIMessage("ReLoadRelationshipPanel", null);
                    break;
                case LifePlayer.EnumChildBirthResult.fail:
                    dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.urgeHaveBabyFailFormat]"), m_Parent.CurrentPlayer.FullName, m_Parent.CurrentPlayer.Lover.FullName), closeDialogIcon: true);
                    break;
            }

            dialog.Show();
            // The marker is set whatever the result, including when the child is unwilling.
            Life.CurrentLife.TriggerBehavior(string.Format("UrgeHaveBabyTo_{0}", m_Parent.CurrentPlayer.ID));
        }

        /// <summary>
        /// Calls `ChildMarriage` without looking at a result, then shows the same urge message
        /// every time.
        /// </summary>
        private void OnUrgeMarrigeClick()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("UrgeMarrigeTo_{0}", m_Parent.CurrentPlayer.ID)))
            {
                var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.urgeMarrige]"));
                dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.hadUrgeMarrigeThisYearFormat]"), m_Parent.CurrentPlayer.FullName));
                dialog.Show();
                return;
            }

            LifePlayer.ChildMarriage(m_Parent.CurrentPlayer);
            var dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
            dialog1.SetTitle(Loc.GS("[InfoUIGroupLogic.urgeMarrige]"));
            dialog1.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.urgeMarrigeFormat]"), m_Parent.CurrentPlayer.FullName), closeDialogIcon: true);
            dialog1.Show();
            Life.CurrentLife.TriggerBehavior(string.Format("UrgeMarrigeTo_{0}", m_Parent.CurrentPlayer.ID));
        }

        /// <summary>
        /// Asks a dating son or daughter to break up. The lover's name is read before the marker
        /// check because every message includes it.
        /// </summary>
        private void OnPersuadeToLeaveClick()
        {
            string nameStr = m_Parent.CurrentPlayer.Lover.FullName;
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("PersuadeToLeaveTo_{0}", m_Parent.CurrentPlayer.ID)))
            {
                var dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog1.SetTitle(Loc.GS("[InfoUIGroupLogic.persuadeToLeave]"));
                dialog1.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.hadPersuadeToLeaveThisYearFormat]"), m_Parent.CurrentPlayer.FullName, nameStr));
                dialog1.Show();
                return;
            }

            // On success the buttons are regenerated, because the child's state changes and
            // `CheckPersuadeToLeave` and `CheckUrgeMarrige` no longer match.
            if (LifePlayer.ChildBreakUp(m_Parent.CurrentPlayer))
            {
                DialogObject dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.persuadeToLeave]"));
                dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.persuadeToLeaveSuccessFormat]"), m_Parent.CurrentPlayer.FullName, nameStr), closeDialogIcon: true);
                dialog.Show();
                RefreshInteractionAndRelaPanel();
            }
            else
            {
                DialogObject dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.persuadeToLeave]"));
                dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.persuadeToLeaveFailFormat]"), m_Parent.CurrentPlayer.FullName, nameStr), closeDialogIcon: true);
                dialog.Show();
            }

            Life.CurrentLife.TriggerBehavior(string.Format("PersuadeToLeaveTo_{0}", m_Parent.CurrentPlayer.ID));
        }

        /// <summary>
        /// The same flow as `OnPersuadeToLeaveClick`, for a child in the `Loved` state, using
        /// `ChildDivorce`.
        /// </summary>
        private void OnPersuadeToDivorceClick()
        {
            // The lover's name is read up front. The fail message here uses only the child's name.
            string nameStr = m_Parent.CurrentPlayer.Lover.FullName;
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("PersuadeToDivorceTo_{0}",
                    m_Parent.CurrentPlayer.ID)))
            {
                var dialog =
                    DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.persuadeToDivorce]"));
                dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.hadPersuadeToDivorceFormat]"),
                    m_Parent.CurrentPlayer.FullName, nameStr));
                dialog.Show();
                return;
            }

            if (LifePlayer.ChildDivorce(m_Parent.CurrentPlayer))
            {
                DialogObject dialog =
                    DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.persuadeToDivorce]"));
                dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.persuadeToDivorceSuccessFormat]"), m_Parent.CurrentPlayer.FullName, nameStr), closeDialogIcon: true);
                dialog.Show();
                RefreshInteractionAndRelaPanel();
            }
            else
            {
                DialogObject dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.persuadeToDivorce]"));
                dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.persuadeToDivorceFailFormat]"), m_Parent.CurrentPlayer.FullName), closeDialogIcon: true);
                dialog.Show();
            }

            Life.CurrentLife.TriggerBehavior(string.Format("PersuadeToDivorceTo_{0}", m_Parent.CurrentPlayer.ID));
        }
        
        /// <summary>
        /// Cancels an engagement after a confirmation. The marker is set inside the confirm
        /// callback, so dismissing the confirmation does not use up the attempt.
        /// </summary>
        private void OnCancelEngagementClick()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("CancelEngagementClickTo_{0}",
                    m_Parent.CurrentPlayer.ID)))
            {
                var dialog =
                    DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.CancelEngagement]"));
                dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.hadCancelEngagementThisYearFormat]"),
                    CustomHelper.GetThirdStr(m_Parent.CurrentPlayer.Gender, false)));
                dialog.Show();
                return;
            }

            // `ShowConfirmDialog` runs the callback only when the player confirms.
            DialogFactory.ShowConfirmDialog(EnumDialogType.Perssion, EnumDialogStyle.Normal,
                string.Format(Loc.GS("[Confirm.CancelEngage]"), m_Parent.CurrentPlayer.FullName), () =>
                {
                    if (LifePlayer.CancelEngagement(m_Parent.CurrentPlayer))
                    {
                        DialogObject dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                        dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.CancelEngagement]"));
                        dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.CancelEngagementSuccessFormat]"),
                            m_Parent.CurrentPlayer.FullName, CustomHelper.GetThirdStr(m_Parent.CurrentPlayer.Gender, false)), closeDialogIcon: true);
                        dialog.Show();
                        // On success the whole interaction panel is closed rather than
                        // regenerated, and the relationship panel is then told to reload.
                        CoreHotFix.UI.Close<RelationshipInteractionPanel>();
                        CoreHotFix.UI.SendUIMessage("ReLoadRelationshipPanel", null);
                    }
                    else
                    {
                        DialogObject dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                        dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.CancelEngagement]"));
                        dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.CancelEngagementFailFormat]"),
                            m_Parent.CurrentPlayer.FullName, CustomHelper.GetThirdStr(m_Parent.CurrentPlayer.Gender, false)), closeDialogIcon: true);
                        dialog.Show();
                    }

                    Life.CurrentLife.TriggerBehavior(
                        string.Format("CancelEngagementClickTo_{0}", m_Parent.CurrentPlayer.ID));
                });
        }
        
        /// <summary>
        /// Proposes to a boyfriend or girlfriend. Success regenerates the buttons, and the marker
        /// is set either way.
        /// </summary>
        private void OnProposeClick()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("ProposeTo_{0}", m_Parent.CurrentPlayer.ID)))
            {
                var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.Propose]"));
                dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.hadProposeThisYearFormat]"),
                    m_Parent.CurrentPlayer.FullName, CustomHelper.GetThirdStr(m_Parent.CurrentPlayer.Gender, false)));
                dialog.Show();
                return;
            }
            
            string msg = string.Empty;
            if (LifePlayer.Propose(m_Parent.CurrentPlayer))
            {
                msg = string.Format(Loc.GS("[InfoUIGroupLogic.ProposeSuccessFormat]"),m_Parent.CurrentPlayer.FullName, CustomHelper.GetThirdStr(m_Parent.CurrentPlayer.Gender, false));
                var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.Propose]"));
                dialog.AddText(msg, closeDialogIcon: true);
                dialog.Show();
                // Regenerating the list lets the buttons change with the relationship after
                // success, for example from propose to cancel engagement.
                RefreshInteractionAndRelaPanel();
            }
            else
            {
                msg = string.Format(Loc.GS("[InfoUIGroupLogic.ProposeFailFormat]"), m_Parent.CurrentPlayer.FullName);
                var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.Propose]"));
                dialog.AddText(msg, closeDialogIcon: true);
                dialog.Show();
            }
            
            Life.CurrentLife.TriggerBehavior(string.Format("ProposeTo_{0}", m_Parent.CurrentPlayer.ID));
        }
        
        /// <summary>
        /// Opens the wedding planning panel as a cover with `false` as its user data.
        /// </summary>
        private void OnWeddingPlanClick()
        {
            CoreHotFix.UI.Open<WeddingPlanPanel>(OpenMode.Cover, false, panel => { });
        }
        
        /// <summary>
        /// Tries to start a pregnancy with a spouse. There is no yearly marker, so the action can
        /// be repeated at will.
        /// </summary>
        private void OnHaveBabyClick()
        {
            // A spouse in another area is refused with a notice, before `GiveBirth` runs.
            if (!m_Parent.CurrentPlayer.IsPlayerSameCurrentArea(LifePlayer.SelfPlayer))
            {
                var dialog = DialogFactory.Dialog(EnumDialogType.Perssion, EnumDialogStyle.HouseManager);
                dialog.AddText(string.Format("你和{0}身处异地，等接{1}过来后再考虑怀孕这件事吧！", m_Parent.CurrentPlayer.GetAppellationAndName(), m_Parent.CurrentPlayer.GenderProxy), closeDialogIcon: true);
                dialog.AddOption(Constant.LocStr.IKnow, null);
                dialog.Show();
                return;
            }
            
            DialogObject dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton, EnumDialogStyle.HouseManager);
            dialog1.SetTitle(Loc.GS("[InfoUIGroupLogic.GiveBaby]"));

            // Pregnancy-already and housing results keep the close icon off, while the start
            // success and failure results show it.
            switch (LifePlayer.GiveBirth(m_Parent.CurrentPlayer))
            {
                case LifePlayer.GiveBirthResult.AuthorityPregnant:
                    dialog1.AddText(string.Format(Loc.GS("[InfoUI.PregnantNote]"), m_Parent.CurrentPlayer.GetAppellationName()), closeDialogIcon: false);
                        break;
                case LifePlayer.GiveBirthResult.BelongPregnant:
                    dialog1.AddText(Loc.GS("[InfoUI.SelfPregnant]"), closeDialogIcon: false);
                    break;
                case LifePlayer.GiveBirthResult.NotEnoughHome:
                    dialog1.AddText("现在房屋已经有些拥挤，不适合再要孩子了，去换个大房子吧", closeDialogIcon: false);
                    break;
                case LifePlayer.GiveBirthResult.SuccessStartPregnant:
                    dialog1.AddText(Loc.GS("[InfoUI.GiveBirthOK]"), closeDialogIcon: true);
                    break;
                case LifePlayer.GiveBirthResult.FailStartPregnant:
                    dialog1.AddText(Loc.GS("[InfoUI.GiveBirthFail]"), closeDialogIcon: true);
                    break;
                
            }
            
            dialog1.Show();
            
        }
        
        /// <summary>
        /// Divorces a spouse after a confirmation. The callback is async because
        /// `LifePlayer.Divorce` is awaited.
        /// </summary>
        private void OnDivorceMarriage()
        {
            DialogFactory.ShowConfirmDialog(EnumDialogType.Perssion, EnumDialogStyle.Normal,
                string.Format(Loc.GS("[Confirm.Divorce]"), m_Parent.CurrentPlayer.FullName), async () =>
                {
                    // The result dialog is created before the await and shown after it, so its
                    // text always matches the awaited result.
                    DialogObject dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                    dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.Divorce]"));
                    // A successful divorce closes the interaction panel and reloads the
                    // relationship panel. A failure leaves both open.
                    if (await LifePlayer.Divorce(m_Parent.CurrentPlayer))
                    {
                        dialog.AddText(Loc.GS("[InfoUI.Divorced]"), closeDialogIcon: true);
                        CoreHotFix.UI.Close<RelationshipInteractionPanel>();
                        CoreHotFix.UI.SendUIMessage("ReLoadRelationshipPanel", null);
                    }
                    else
                    {
                        dialog.AddText(string.Format(Loc.GS("[InfoUI.DivorceFail]"), m_Parent.CurrentPlayer.FullName), closeDialogIcon: true);
                    }
                    dialog.Show();
                });
        }

        /// <summary>
        /// Breaks up with a boyfriend or girlfriend after a confirmation. The flow mirrors
        /// `OnCancelEngagementClick`.
        /// </summary>
        private void OnBreakUpClick()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("BreakUpTo_{0}", m_Parent.CurrentPlayer.ID)))
            {
                var dialog2 = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog2.SetTitle(Loc.GS("[InfoUIGroupLogic.BreakUp]"));
                dialog2.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.hadBreakUpThisYearFormat]"), m_Parent.CurrentPlayer.FullName));
                dialog2.Show();
                return;
            }

            DialogFactory.ShowConfirmDialog(EnumDialogType.Perssion, EnumDialogStyle.Normal,
                string.Format(Loc.GS("[Confirm.Breakup]"), m_Parent.CurrentPlayer.FullName), () =>
                {
                    if (LifePlayer.BreakUp(m_Parent.CurrentPlayer))
                    {
                        string str = string.Format(Loc.GS("[InfoUIGroupLogic.BreakUpSuccessFormat]"),
                            m_Parent.CurrentPlayer.FullName,
                            CustomHelper.GetThirdStr(m_Parent.CurrentPlayer.Gender, false));
                        var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                        dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.BreakUp]"));
                        dialog.AddText(str, closeDialogIcon: true);
                        dialog.Show();
                        CoreHotFix.UI.Close<RelationshipInteractionPanel>();
                        CoreHotFix.UI.SendUIMessage("ReLoadRelationshipPanel", null);
                    }
                    else
                    {
                        var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                        dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.BreakUp]"));
                        dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.BreakUpFailFormat]"),
                            m_Parent.CurrentPlayer.FullName,
                            CustomHelper.GetThirdStr(m_Parent.CurrentPlayer.Gender, false)), closeDialogIcon: true);
                        dialog.Show();
                    }

                    // Like cancelling an engagement, the marker is set only when the player
                    // confirms.
                    Life.CurrentLife.TriggerBehavior(string.Format("BreakUpTo_{0}", m_Parent.CurrentPlayer.ID));
                });
        }

        /// <summary>
        /// Confesses to a single adult friend. `Confession` returns a result, and each result is
        /// mapped to a message.
        /// </summary>
        private void OnConfessionClick()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("ConfessionTo_{0}", m_Parent.CurrentPlayer.ID)))
            {
                DialogObject dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog1.SetTitle(Loc.GS("[InfoUIGroupLogic.confession]"));
                dialog1.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.hadConfessionThisYearFormat]"), m_Parent.CurrentPlayer.FullName));
                dialog1.Show();
                return;
            }
            DialogObject dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
            dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.confession]"));
            string str = string.Empty;
            // Only the success result regenerates the buttons, since it is the one that changes
            // the relationship.
            switch (LifePlayer.Confession(m_Parent.CurrentPlayer))
            {
                case LifePlayer.ConfessionResult.success:
                    str = string.Format(Loc.GS("[InfoUIGroupLogic.confessionSuccessFormat]"), m_Parent.CurrentPlayer.FullName);
                    RefreshInteractionAndRelaPanel();
                    break;
                case LifePlayer.ConfessionResult.fail:
                    str = string.Format(Loc.GS("[InfoUIGroupLogic.confessionFailFormat]"), m_Parent.CurrentPlayer.FullName);
                    break;
                case LifePlayer.ConfessionResult.unWilling:
                    // The unwilling result chooses one of three texts from a random value. Below
                    // 0.33 gives the first, below 0.66 the second, and anything else the third.
                    // For example, 0.5 picks the second.
                    double value = App.Make<IFixedRandom>().Value;
                    if (value < 0.33)
                        str = Loc.GS("[InfoUIGroupLogic.confessionNotEnoughFavorityFormat]");
                    else if (value < 0.66)
                        str = Loc.GS("[InfoUIGroupLogic.confessionNotEnough1]");
                    else
                        str = string.Format(Loc.GS("[InfoUIGroupLogic.confessionNotEnough2]"), CustomHelper.GetThirdStr(m_Parent.CurrentPlayer.Gender, false));
                    break;
                case LifePlayer.ConfessionResult.hadMarried:
                    str = Loc.GS("[InfoUIGroupLogic.hadMarriedFormat]");
                    break;
                case LifePlayer.ConfessionResult.hadLover:
                    str = Loc.GS("[InfoUIGroupLogic.hadLoverFormat]");
                    break;
                case LifePlayer.ConfessionResult.othHadLover:
                    str = Loc.GS("[InfoUIGroupLogic.otherHadLoverFormat]");
                    break;
                case LifePlayer.ConfessionResult.othNot20:
                    str = Loc.GS("[InfoUIGroupLogic.otherNotMarrigeAgeFormat]");
                    break;
                case LifePlayer.ConfessionResult.self20:
                    str = Loc.GS("[InfoUIGroupLogic.notMarrigeAgeFormat]");
                    break;
            }

            dialog.AddText(str, closeDialogIcon: true);
            dialog.Show();
            // Set for every result, including the age and marital-status refusals.
            Life.CurrentLife.TriggerBehavior(string.Format("ConfessionTo_{0}", m_Parent.CurrentPlayer.ID));
        }

        /// <summary>
        /// Ends a friendship after a confirmation. Success closes the panel and reloads the
        /// relationship panel.
        /// </summary>
        private void OnBreakOffClick()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("BreakOffWith_{0}", m_Parent.CurrentPlayer.ID)))
            {
                var dialog1 = DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog1.SetTitle(Loc.GS("[InfoUIGroupLogic.breakUp]"));
                dialog1.AddText(Loc.GS("[InfoUIGroupLogic.hadBreakUpThisYear]"));
                dialog1.Show();
                return;
            }

            DialogFactory.ShowConfirmDialog(EnumDialogType.Perssion, EnumDialogStyle.Normal,
                string.Format(Loc.GS("[Confirm.Breakoff]"), m_Parent.CurrentPlayer.FullName), () =>
                {
                    if (LifePlayer.NotFriend(m_Parent.CurrentPlayer))
                    {
                        string str = string.Format(Loc.GS("[InfoUIGroupLogic.breakUpSuccess]"), m_Parent.CurrentPlayer.FullName, CustomHelper.GetThirdStr(m_Parent.CurrentPlayer.Gender, false));
                        var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                        dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.breakUp]"));
                        
                        dialog.AddText(str, closeDialogIcon: true);
                        dialog.Show();
                        CoreHotFix.UI.Close<RelationshipInteractionPanel>();
                        CoreHotFix.UI.SendUIMessage("ReLoadRelationshipPanel", null);
                    }
                    else
                    {
                        var dialog =
                            DialogFactory.Dialog(EnumDialogType.OneButton);
                        dialog.SetTitle(Loc.GS("[InfoUIGroupLogic.breakUp]"));
                        dialog.AddText(string.Format(Loc.GS("[InfoUIGroupLogic.breakUpFail]"),
                            m_Parent.CurrentPlayer.FullName), closeDialogIcon: true);
                        dialog.Show();
                    }

                    // Set inside the confirm callback only, after success or failure.
                    Life.CurrentLife.TriggerBehavior(string.Format("BreakOffWith_{0}", m_Parent.CurrentPlayer.ID));
                });
        }

        /// <summary>
        /// Estimates a partner's finances from their money relative to their salary. A probability
        /// check decides whether the partner shares the answer.
        /// </summary>
        private void OnEconomicSituationClick()
        {
            // A remote partner needs a phone. This check comes before the marker check, so a
            // blocked attempt is not counted.
            if (!m_Parent.CurrentPlayer.IsPlayerSameCurrentArea(LifePlayer.SelfPlayer) && !Life.CurrentLife.IsEquipDigitalItem(EnumDigitalItem.MobilePhone))
            {
                var dialog1 =DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog1.SetTitle("询问");
                dialog1.AddText(string.Format("你和{0}身处异地需要携带手机才可与她联系", m_Parent.CurrentPlayer.GetAppellationAndName()));
                dialog1.Show();
                return;
            }

            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("OnEconomicSituationClick{0}",
                    m_Parent.CurrentPlayer.ID)))
            {
                var dialog1 =
                    DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog1.SetTitle("询问");
                dialog1.AddText(string.Format("今年已经询问过{0}的经济状况了", m_Parent.CurrentPlayer.GetAppellationDescribe()));
                dialog1.Show();
                return;
            }
            
            // Base odds passed to the probability check. They start at 0 and are set below by
            // relationship.
            int random = 0;
            // Without a career, the salary used for the thresholds defaults to 10000.
            long jobSalary = 10000;
            long money = m_Parent.CurrentPlayer.Money.Value;
            string asResultLevel = string.Empty;
            
            // Closer relationships start with higher odds: 50 for boyfriend or girlfriend, 60 for
            // engaged, 70 for married.
            if (m_Parent.CurrentPlayer.Appellation == EnumAppellation.Boyfriend || m_Parent.CurrentPlayer.Appellation == EnumAppellation.Girlfriend)
                random = 50;
            else if (m_Parent.CurrentPlayer.Appellation == EnumAppellation.Fiance || m_Parent.CurrentPlayer.Appellation == EnumAppellation.Fiancee)
                random = 60;
            else if (m_Parent.CurrentPlayer.Appellation == EnumAppellation.Wife || m_Parent.CurrentPlayer.Appellation == EnumAppellation.Husband)
                random = 70;

            // Favour below 25 lowers the odds by 10 and favour above 75 raises them by 10. For
            // example, a wife with favour 80 gives 80, and a boyfriend with favour 20 gives 40.
            if (m_Parent.CurrentPlayer.Favorability.Value < 25)
                random -= 10;
            else if (m_Parent.CurrentPlayer.Favorability.Value > 75)
                random += 10;

            // Uses the current job's salary only when `CareerIsEmpty` is false.
            if (!m_Parent.CurrentPlayer.CareerIsEmpty())
                jobSalary = m_Parent.CurrentPlayer.CareerPathData.CurrentJobData.Salary;
            
            // Money is ranked against the salary: negative, below 1×, below 5×, below 10×, or
            // more. For example, with a salary of 10000, 42000 is below 50000 and lands in the
            // third, average tier.
            if (money < 0)
                asResultLevel = "入不敷出";
            else if (money < jobSalary)
                asResultLevel = "有些拮据";
            else if (money < (jobSalary * 5))
                asResultLevel = "经济状况一般";
            else if (money < (jobSalary * 10))
                asResultLevel = "资产稳定增长中";
            else
                asResultLevel = "相当富余";

            // The tier is worked out either way, but it is only shown when the probability check
            // passes. Otherwise the partner declines to say.
            if (CustomHelper.SatisfyProbility((float)CustomHelper.YouXiaoJiaoDaoPossibility(random), false))
            {
                var dialog2 =
                    DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog2.SetTitle("询问");
                dialog2.AddText(string.Format("你的{0}最近{1}", m_Parent.CurrentPlayer.GetAppellationAndName(),
                    asResultLevel));
                dialog2.Show();
            }
            else
            {
                var dialog2 =
                    DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog2.SetTitle("询问");
                dialog2.AddText(string.Format("{0}不愿意告诉你{1}的经济状况", m_Parent.CurrentPlayer.GetAppellationAndName(),
                    m_Parent.CurrentPlayer.GetThirdName()));
                dialog2.Show();
            }
            
            // Set after either outcome, so a refusal uses up the question too.
            Life.CurrentLife.TriggerBehavior(string.Format("OnEconomicSituationClick{0}", m_Parent.CurrentPlayer.ID));
        }

        /// <summary>
        /// Mourns a dead person once per marker period. The stat changes and the marker are applied
        /// before the text is shown.
        /// </summary>
        private void OnMournClick()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(string.Format("OnMournClick{0}", m_Parent.CurrentPlayer.ID)))
            {
                var dialog2 =
                    DialogFactory.Dialog(EnumDialogType.OneButton);
                dialog2.SetTitle("悼念");
                dialog2.AddText("今年已经悼念过" + m_Parent.CurrentPlayer.GetAppellationAndName() + "了");
                dialog2.Show();
                return;
            }
            
            // Mourning lowers the player's own mood and raises the player's own virtue.
            LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, nameof(LifePlayer.SelfPlayer.Mood), -10, -5);
            LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, nameof(LifePlayer.SelfPlayer.Virtue), 0, 2);
            Life.CurrentLife.TriggerBehavior(string.Format("OnMournClick{0}", m_Parent.CurrentPlayer.ID));
            
            // The mourn description is a format string with one slot. It is filled with
            // `string.Format`, so stray braces in it would throw.
            string message = descDatabase.GetMournDesc(m_Parent.CurrentPlayer);
            
            var dialog3 =
                DialogFactory.Dialog(EnumDialogType.OneButton);
            dialog3.SetTitle("悼念");
            dialog3.AddText(string.Format(message, m_Parent.CurrentPlayer.GetAppellationAndName()));
            dialog3.Show();
        }
        
        /// <summary>
        /// Switches the info layout between living and dead. The dead lose their profession, love
        /// history, area badge and property button.
        /// </summary>
        private void SetInfoPos(bool isDeath)
        {
            m_ProfessionTextMeshProUGUI.gameObject.SetActive(!isDeath);
            m_LoveHistoryTextMeshProUGUI.gameObject.SetActive(!isDeath);
            m_NameAndAppellationLabelTextMeshProUGUI.transform.Find("Area").gameObject.SetActive(!isDeath);
            m_BtnPropertyButton.gameObject.SetActive(!isDeath);

            // The root is moved down by 40 units for the dead to close the gap left by the hidden
            // rows, and reset to zero for the living.
            if (isDeath)
            {
                m_InfoRootRectTransform.localPosition = new Vector3(0,-40,0);
                
                // Overrides the fills set earlier in `LoadInfoUIGroup`, so a dead person's favour
                // and salary bars are both empty.
                UIComponetHelper.SetFavorFill(m_FavorValueImage, 0);
                UIComponetHelper.SetFavorFill(m_MoneyValueImage, 0);
            }
            else
                m_InfoRootRectTransform.localPosition = new Vector3(0,0,0);
        }

        /// <summary>
        /// Signs the player up for an art class through a parent. One sign-up is allowed per marker
        /// period, plus one more through the ad option.
        /// </summary>
        private void CheckSignUpArtClass()
        {
            Debug.Log("###报名辅导班按钮");
            // The player must be between 12 and 17 inclusive.
            if (LifePlayer.SelfPlayer.Age.Value < 12 || LifePlayer.SelfPlayer.Age.Value >= 18) {
                return;
            }

            // The button needs a father or mother in the same area, or `DebugClose` being false,
            // which shows it for anyone.
            if (!(this.m_Parent.CurrentPlayer.IsPlayerSameCurrentArea(LifePlayer.SelfPlayer) && (this.m_Parent.CurrentPlayer.Appellation == EnumAppellation.Mother || this.m_Parent.CurrentPlayer.Appellation == EnumAppellation.Father) || !CustomHelper.DebugClose)) {
                return;
            }

            // The available classes depend on the player's joined art type and are captured by the
            // click lambda below.
            var artAvailableTrainings = Life.CurrentLife.GetArtAvailableTrainings(LifePlayer.SelfPlayer.JoinArtTrainType);
            Button btnTrain = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            btnTrain.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_Culture");
            btnTrain.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "报名培训班";
            btnTrain.onClick.RemoveAllListeners();
            btnTrain.AddListenerWithAudio(WrapInteractionButtonClick(() =>
            {
                // The base marker is set elsewhere. Once it is on, a second sign-up is possible
                // only through the ad option, and only if the ad marker is not yet set.
                if (Life.CurrentLife.IsBehaviorTriggered("CheckSignUpArtClass")) {
                    if (!Life.CurrentLife.IsBehaviorTriggered("SignUpArtClassLookAd")) {
                        
                        // The class list is fetched again before showing the ad option, so the
                        // second sign-up reflects the current art type.
                        artAvailableTrainings = Life.CurrentLife.GetArtAvailableTrainings(LifePlayer.SelfPlayer.JoinArtTrainType);
                        var dialog1 = DialogFactory.Dialog(EnumDialogType.Perssion);
                        dialog1.SetTitle("报名辅导班");
                        dialog1.AddText("再次报名辅导班？");
                        // Watching the ad clears the base marker, sets the ad marker, and opens
                        // the train window in art-class mode.
                        dialog1.AddAdOption(Constant.LocStr.OK, "报名培训班", () => {
                            //恢复小孩转训导
                            Life.CurrentLife.ClearTirggerBehavior("CheckSignUpArtClass");
                            //触发看广告报名辅导班
                            Life.CurrentLife.TriggerBehavior("SignUpArtClassLookAd");
                            // Set to true so that the shared train window, which is also opened by
                            // `CheckTrain` with false, runs the art-class flow.
                            m_Parent.isSignArtClass=true;
                            OnTrainClick(artAvailableTrainings);
                        });
                        dialog1.AddOption(Constant.LocStr.Cancel, null);
                        dialog1.Show();
                        return;
                    }
                    
                    var dialog = DialogFactory.Dialog(EnumDialogType.OneButton);
                    dialog.SetTitle("报名辅导班");
                    dialog.AddText("今年已经报名过辅导班了");
                    dialog.Show();
                    return;
                }
                // First sign-up path: no marker is checked or set here before the train window
                // opens in art-class mode.
                m_Parent.isSignArtClass=true;
                OnTrainClick(artAvailableTrainings);

            }));
        }

        /// <summary>
        /// Adds the single call button shown to a jailed player in `GenerateInteractOption`. It is
        /// hooked directly rather than through the prison-blocking wrapper.
        /// </summary>
        private void CheckPrisonCall()
        {
            Button btnTrain = UnityEngine.Object.Instantiate(relaInteractGenericItem, m_scrollRect.content).GetComponent<Button>();
            btnTrain.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_RelationshipInteractionPanel_Call");
            btnTrain.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "打电话";
            btnTrain.onClick.RemoveAllListeners();
            btnTrain.AddListenerWithAudio(() => OnPrisonCall());
        }

        /// <summary>
        /// A call costs 10 prison points. Below 10 the call is refused. At exactly 10 the call is
        /// allowed and leaves 0.
        /// </summary>
        private void OnPrisonCall()
        {
            if (LifePlayer.SelfPlayer.InPrisonData.Score < 10)
            {
                var dialog =DialogFactory.Dialog(EnumDialogType.OneButton, EnumDialogStyle.PrisionCareerPanel);
                dialog.SetTitle("申请通话");
                dialog.AddText(string.Format("你无法申请与{0}通话！因为积分不足！", m_Parent.CurrentPlayer.GetAppellationName()));
                dialog.Show();
                return;
            }
            
            var dialog1 =
                DialogFactory.Dialog(EnumDialogType.Perssion, EnumDialogStyle.PrisionCareerPanel);
            dialog1.SetTitle("申请通话");
            dialog1.AddText(string.Format("是否消耗10点监狱积分申请与{0}通话？", m_Parent.CurrentPlayer.GetAppellationName()));
            dialog1.AddOption(Constant.LocStr.OK,
                () =>
                {
                    // The prison call text has its `{0}` and `{1}` placeholders filled by hand
                    // with the appellation name and the third-person name.
                    string msg =DatabaseSet.GetDatabase<PrisonDatabase>().GetCallDesc(m_Parent.CurrentPlayer);
                    msg = msg.Replace("{0}", m_Parent.CurrentPlayer.GetAppellationName());
                    msg = msg.Replace("{1}", m_Parent.CurrentPlayer.GetThirdName());
                    // The points are spent only when the player confirms. "Let me think" costs
                    // nothing.
                    LifePlayer.SelfPlayer.EventPrisonScore(-10);
                    
                    var dialog = DialogFactory.Dialog(EnumDialogType.OneButton, EnumDialogStyle.PrisionCareerPanel);
                    dialog.SetTitle("申请通话");
                    dialog.AddText(msg, closeDialogIcon: true);
                    // When the result dialog is destroyed, the prison career panel is reopened,
                    // returning the player to prison life.
                    dialog.Show().SetCustomAcitonOnDialogDestroy(() =>
                    {
                        CoreHotFix.UI.Open<PrisonCareerPanel>(OpenMode.TopSwitch);
                    });
                    
                    // Records a yearly prison call behaviour that other prison logic can read.
                    // This handler does not check it itself.
                    Life.CurrentLife.TriggerBehavior("YearPrisonRequestCall");
                });
            dialog1.AddOption(Constant.LocStr.LetMeThink, null);
            dialog1.Show();
        }
    }
}
