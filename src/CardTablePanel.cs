/*
 * Runs the screen side of a two-player card match between the player and one NPC. It binds the
 * panel's UI elements, starts a CardGameProcedure on open, and redraws hands, discard heaps,
 * equipment, heroes, coins, HP, prestige and dice as CardGameEvent messages arrive. Game logic
 * advances only inside AsyncUpdateGame, which ticks CardGame on each fixed update. Animations call
 * PauseGame before they play and ContinueGame after, so the logic waits for the visuals. Player
 * choices go back to the game as raised events: harvest, response, re-throw, round end, and
 * playing or dropping a card. HandCardData wraps each hand-card instance and switches it between
 * disabled, play and drop modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCardGame;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using static UnityEngine.Object;


namespace HotFixUIForm
{
    /// <summary>
    /// UI form bound to the prefab named in UIPrefabName. Each m_ field below is filled by
    /// InstallField from a fixed child path. The private fields near the end hold per-match state,
    /// which ResetGameUI clears each time the panel opens.
    /// </summary>
    [UIPrefabName(Name = "CardTablePanel")]
    public class CardTablePanel : UIFormBase
    {
        /// <summary>
        /// Canvas on the panel root. Its RectTransform is the space ConvertLocalPos maps into for
        /// coin and HP effects. Its sortingOrder is the base that highlighted areas are lifted
        /// above.
        /// </summary>
        [SerializeField]
        private UnityEngine.Canvas  m_CardTablePanelCanvas;
        //npc
        [SerializeField]
        private RectTransform m_NPCIconRootRectTransform;
        [SerializeField]
        private RectTransform m_NPCBloodRootRectTransform;
        [SerializeField]
        private Image m_NPCHeroImage;
        [SerializeField]
        private RectTransform m_NPCWeaponRectTransform;
        [SerializeField]
        private Image m_NPCWeaponIconImage;
        [SerializeField]
        private RectTransform m_NPCWeaponLeftTimeRectTransform;
        [SerializeField]
        private Image m_NPCWeaponNoImage;
        [SerializeField]
        private RectTransform m_NPCBardeRectTransform;
        [SerializeField]
        private Image m_NPCBardeIconImage;
        [SerializeField]
        private RectTransform m_NPCBardeLeftTimeRectTransform;
        [SerializeField]
        private Image m_NPCBardeNoImage;
        [SerializeField]
        private Button m_SettingButton;
        [SerializeField]
        private Button m_SurrenderButton;
        [SerializeField]
        private TextMeshProUGUI m_NPCNameTitleTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_NPCHandCardsRootRectTransform;
        [SerializeField]
        private HorizontalLayoutGroup m_NPCHandCardsRootHorizontalLayoutGroup;
        [SerializeField]
        private RectTransform m_GameCoinPoolRectTransform;
        [SerializeField]
        private GridLayoutGroup m_GameCoinPoolGridLayoutGroup;
        [SerializeField]
        private ScrollRect m_NPCLeaveCardsScrollScrollRect;
        [SerializeField]
        private ScrollRect m_SelfLeaveCardsScrollScrollRect;
        [SerializeField]
        private TextMeshProUGUI m_NPCDrawCardsNumTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_NPCCoinsRootRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_NPCCoinsNumTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_SelfDrawCardsNumTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_SelfCoinsRootRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_SelfCoinsNumTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_SelfIconRootRectTransform;
        [SerializeField]
        private RectTransform m_SelfBloodRootRectTransform;
        [SerializeField]
        private Image m_SelfHeroImage;
        [SerializeField]
        private Image m_ReThrowHighlightImage;
        [SerializeField]
        private Button m_ShaiziButton;
        [SerializeField]
        private RectTransform m_SelfWeaponRectTransform;
        [SerializeField]
        private Image m_SelfWeaponIconImage;
        [SerializeField]
        private RectTransform m_SelfWeaponLeftTimeRectTransform;
        [SerializeField]
        private Image m_SelfWeaponNoImage;
        [SerializeField]
        private RectTransform m_SelfBardeRectTransform;
        [SerializeField]
        private Image m_SelfBardeIconImage;
        [SerializeField]
        private RectTransform m_SelfBardeLeftTimeRectTransform;
        [SerializeField]
        private Image m_SelfBardeNoImage;
        [SerializeField]
        private Button m_RoundEndButton;
        [SerializeField]
        private TextMeshProUGUI m_SelfNameTitleTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_SelfHandCardsRootRectTransform;
        [SerializeField]
        private HorizontalLayoutGroup m_SelfHandCardsRootHorizontalLayoutGroup;
        [SerializeField]
        private Image m_SelfPrestigeImage;
        [SerializeField]
        private RectTransform m_SelfPrestigeTagRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_SelfPrestigeTagNumTextMeshProUGUI;
        [SerializeField]
        private Image m_NPCPrestigeImage;
        [SerializeField]
        private RectTransform m_NPCPrestigeTagRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_NPCPrestigeTagNumTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_TimePrefabRectTransform;
        [SerializeField]
        private Image m_LeaveCardPrefabImage;
        [SerializeField]
        private RectTransform m_HoldCoinPrefabRectTransform;
        [SerializeField]
        private RectTransform m_PoolCoinPrefabRectTransform;
        [SerializeField]
        private RectTransform m_NPCHPPrefabRectTransform;
        [SerializeField]
        private RectTransform m_SelfHPPrefabRectTransform;
        [SerializeField]
        private Image m_SelfHandCardPrefabImage;
        [SerializeField]
        private Image m_NPCHandCardPrefabImage;
        [SerializeField]
        private RectTransform m_ReplyFX_NPCRectTransform;
        [SerializeField]
        private RectTransform m_ReplyFX_SelfRectTransform;
        [SerializeField]
        private RectTransform m_HitFX_SelfRectTransform;
        [SerializeField]
        private RectTransform m_HitFX_NPCRectTransform;
        [SerializeField]
        private RectTransform m_Coin_FXRectTransform;
        [SerializeField]
        private RectTransform m_PlayCard_FXRectTransform;
        [SerializeField]
        private RectTransform m_HeroChange_FXRectTransform;
        [SerializeField]
        private RectTransform m_EquipDisapear_FXRectTransform;
        [SerializeField]
        private RectTransform m_EquipApear_FXRectTransform;
        [SerializeField]
        private RectTransform m_EffectFlyRootRectTransform;
        /// <summary>
        /// Each dice root holds several dice sets as children. ThroughDiceAnim picks one set by
        /// child index and uses that set's slot-numbered children.
        /// </summary>
        [SerializeField]
        private RectTransform m_SelfTouzi3DRootRectTransform;
        [SerializeField]
        private RectTransform m_NPCTouzi3DRootRectTransform;
        [SerializeField]
        private Image m_VSRootImage;
        [SerializeField]
        private RectTransform m_VSTopRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_VSTopLabelTextMeshProUGUI;
        [SerializeField]
        private Image m_NPCBrandImage;
        [SerializeField]
        private TextMeshProUGUI m_NPCVSLabelTextMeshProUGUI;
        [SerializeField]
        private Image m_SelfBrandImage;
        [SerializeField]
        private TextMeshProUGUI m_SelfVSLabelTextMeshProUGUI;
        [SerializeField]
        private Image m_VSIconImage;
        [SerializeField]
        private Image m_MidTipImage;
        [SerializeField]
        private Image m_MidTIPRootImage;
        [SerializeField]
        private TextMeshProUGUI m_TipLabelTextMeshProUGUI;
        [SerializeField]
        private Image m_HarvestRootImage;
        [SerializeField]
        private RectTransform m_HarvestTitleRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_HarvestLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_DrawCardButton;
        [SerializeField]
        private TextMeshProUGUI m_DrawCardDescTextMeshProUGUI;
        [SerializeField]
        private Button m_GetCoinButton;
        [SerializeField]
        private TextMeshProUGUI m_GetCoinDescTextMeshProUGUI;
        [SerializeField]
        private Image m_DetailImage;
        [SerializeField]
        private TextMeshProUGUI m_DetailTitleTextMeshProUGUI;
        [SerializeField]
        private Image m_CurDetailIconImage;
        [SerializeField]
        private TextMeshProUGUI m_CurDetailDescTextMeshProUGUI;
        [SerializeField]
        private Button m_IKnowDetailButton;
        [SerializeField]
        private Image m_AnswerImage;
        [SerializeField]
        private TextMeshProUGUI m_AnswerCountTitleTextMeshProUGUI;
        [SerializeField]
        private Image m_AnswerIconImage;
        [SerializeField]
        private TextMeshProUGUI m_AnswerDescTextMeshProUGUI;
        [SerializeField]
        private Button m_AnswerToThrowButton;
        [SerializeField]
        private Button m_SkipAnswerButton;

        /// <summary>
        /// Looks up every element by its path under the panel root. Transform.Find returns null for
        /// a renamed or moved child, and the chained GetComponent then throws. These paths must
        /// match the prefab hierarchy exactly.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_CardTablePanelCanvas = Transform.GetComponent<UnityEngine.Canvas>();
            m_NPCIconRootRectTransform = Transform.Find("NPC/NPCInfo/NPCIconRoot").GetComponent<RectTransform>();
            m_NPCBloodRootRectTransform = Transform.Find("NPC/NPCInfo/NPCIconRoot/NPCBloodRoot").GetComponent<RectTransform>();
            m_NPCHeroImage = Transform.Find("NPC/NPCInfo/NPCIconRoot/NPCHero").GetComponent<Image>();
            m_NPCWeaponRectTransform = Transform.Find("NPC/NPCInfo/NPCWeapon").GetComponent<RectTransform>();
            m_NPCWeaponIconImage = Transform.Find("NPC/NPCInfo/NPCWeapon/IconRoot/NPCWeaponIcon").GetComponent<Image>();
            m_NPCWeaponLeftTimeRectTransform = Transform.Find("NPC/NPCInfo/NPCWeapon/IconRoot/NPCWeaponIcon/NPCWeaponLeftTime").GetComponent<RectTransform>();
            m_NPCWeaponNoImage = Transform.Find("NPC/NPCInfo/NPCWeapon/IconRoot/NPCWeaponNo").GetComponent<Image>();
            m_NPCBardeRectTransform = Transform.Find("NPC/NPCInfo/NPCBarde").GetComponent<RectTransform>();
            m_NPCBardeIconImage = Transform.Find("NPC/NPCInfo/NPCBarde/IconRoot/NPCBardeIcon").GetComponent<Image>();
            m_NPCBardeLeftTimeRectTransform = Transform.Find("NPC/NPCInfo/NPCBarde/IconRoot/NPCBardeIcon/NPCBardeLeftTime").GetComponent<RectTransform>();
            m_NPCBardeNoImage = Transform.Find("NPC/NPCInfo/NPCBarde/IconRoot/NPCBardeNo").GetComponent<Image>();
            m_SettingButton = Transform.Find("NPC/NPCInfo/Setting").GetComponent<Button>();
            m_SurrenderButton = Transform.Find("NPC/NPCInfo/Surrender").GetComponent<Button>();
            m_NPCNameTitleTextMeshProUGUI = Transform.Find("NPC/NPCNameTitle").GetComponent<TextMeshProUGUI>();
            m_NPCHandCardsRootRectTransform = Transform.Find("NPC/NPCHandCardsRoot").GetComponent<RectTransform>();
            // Same object as the line before: the hand root carries both the RectTransform and the
            // layout group that HandCardData passes on to HandCardMono.
            m_NPCHandCardsRootHorizontalLayoutGroup = Transform.Find("NPC/NPCHandCardsRoot").GetComponent<HorizontalLayoutGroup>();
            m_GameCoinPoolRectTransform = Transform.Find("GameCoinPool").GetComponent<RectTransform>();
            m_GameCoinPoolGridLayoutGroup = Transform.Find("GameCoinPool").GetComponent<GridLayoutGroup>();
            m_NPCLeaveCardsScrollScrollRect = Transform.Find("LeftMidPart/NPCLeaveCardsScroll").GetComponent<ScrollRect>();
            m_SelfLeaveCardsScrollScrollRect = Transform.Find("LeftMidPart/SelfLeaveCardsScroll").GetComponent<ScrollRect>();
            m_NPCDrawCardsNumTextMeshProUGUI = Transform.Find("LeftMidPart/NPCPool/NPCDrawCards/NPCDrawCardsNum").GetComponent<TextMeshProUGUI>();
            m_NPCCoinsRootRectTransform = Transform.Find("LeftMidPart/NPCPool/NPCCoinsRoot").GetComponent<RectTransform>();
            m_NPCCoinsNumTextMeshProUGUI = Transform.Find("LeftMidPart/NPCPool/NPCCoinsRoot/NPCCoinsNum").GetComponent<TextMeshProUGUI>();
            m_SelfDrawCardsNumTextMeshProUGUI = Transform.Find("LeftMidPart/SelfPool/SelfDrawCards/SelfDrawCardsNum").GetComponent<TextMeshProUGUI>();
            m_SelfCoinsRootRectTransform = Transform.Find("LeftMidPart/SelfPool/SelfCoinsRoot").GetComponent<RectTransform>();
            m_SelfCoinsNumTextMeshProUGUI = Transform.Find("LeftMidPart/SelfPool/SelfCoinsRoot/SelfCoinsNum").GetComponent<TextMeshProUGUI>();
            m_SelfIconRootRectTransform = Transform.Find("Me/SelfInfo/SelfIconRoot").GetComponent<RectTransform>();
            m_SelfBloodRootRectTransform = Transform.Find("Me/SelfInfo/SelfIconRoot/SelfBloodRoot").GetComponent<RectTransform>();
            m_SelfHeroImage = Transform.Find("Me/SelfInfo/SelfIconRoot/SelfHero").GetComponent<Image>();
            m_ReThrowHighlightImage = Transform.Find("Me/SelfInfo/ReThrowHighlight").GetComponent<Image>();
            m_ShaiziButton = Transform.Find("Me/SelfInfo/Shaizi").GetComponent<Button>();
            m_SelfWeaponRectTransform = Transform.Find("Me/SelfInfo/SelfWeapon").GetComponent<RectTransform>();
            m_SelfWeaponIconImage = Transform.Find("Me/SelfInfo/SelfWeapon/IconRoot/SelfWeaponIcon").GetComponent<Image>();
            m_SelfWeaponLeftTimeRectTransform = Transform.Find("Me/SelfInfo/SelfWeapon/IconRoot/SelfWeaponIcon/SelfWeaponLeftTime").GetComponent<RectTransform>();
            m_SelfWeaponNoImage = Transform.Find("Me/SelfInfo/SelfWeapon/IconRoot/SelfWeaponNo").GetComponent<Image>();
            m_SelfBardeRectTransform = Transform.Find("Me/SelfInfo/SelfBarde").GetComponent<RectTransform>();
            m_SelfBardeIconImage = Transform.Find("Me/SelfInfo/SelfBarde/IconRoot/SelfBardeIcon").GetComponent<Image>();
            m_SelfBardeLeftTimeRectTransform = Transform.Find("Me/SelfInfo/SelfBarde/IconRoot/SelfBardeIcon/SelfBardeLeftTime").GetComponent<RectTransform>();
            m_SelfBardeNoImage = Transform.Find("Me/SelfInfo/SelfBarde/IconRoot/SelfBardeNo").GetComponent<Image>();
            m_RoundEndButton = Transform.Find("Me/SelfInfo/RoundEnd").GetComponent<Button>();
            m_SelfNameTitleTextMeshProUGUI = Transform.Find("Me/SelfNameTitle").GetComponent<TextMeshProUGUI>();
            m_SelfHandCardsRootRectTransform = Transform.Find("Me/SelfHandCardsRoot").GetComponent<RectTransform>();
            m_SelfHandCardsRootHorizontalLayoutGroup = Transform.Find("Me/SelfHandCardsRoot").GetComponent<HorizontalLayoutGroup>();
            m_SelfPrestigeImage = Transform.Find("Fill/SelfPrestige").GetComponent<Image>();
            m_SelfPrestigeTagRectTransform = Transform.Find("Fill/SelfPrestige/SelfPrestigeTag").GetComponent<RectTransform>();
            m_SelfPrestigeTagNumTextMeshProUGUI = Transform.Find("Fill/SelfPrestige/SelfPrestigeTag/SelfPrestigeTagNum").GetComponent<TextMeshProUGUI>();
            m_NPCPrestigeImage = Transform.Find("Fill/NPCPrestige").GetComponent<Image>();
            m_NPCPrestigeTagRectTransform = Transform.Find("Fill/NPCPrestige/NPCPrestigeTag").GetComponent<RectTransform>();
            m_NPCPrestigeTagNumTextMeshProUGUI = Transform.Find("Fill/NPCPrestige/NPCPrestigeTag/NPCPrestigeTagNum").GetComponent<TextMeshProUGUI>();
            // The objects under Temp are templates and are not used in place. They are cloned with
            // Instantiate for time markers, heap cards, coins, HP pips, hand cards and the various
            // effects.
            m_TimePrefabRectTransform = Transform.Find("Temp/TimePrefab").GetComponent<RectTransform>();
            m_LeaveCardPrefabImage = Transform.Find("Temp/LeaveCardPrefab").GetComponent<Image>();
            m_HoldCoinPrefabRectTransform = Transform.Find("Temp/HoldCoinPrefab").GetComponent<RectTransform>();
            m_PoolCoinPrefabRectTransform = Transform.Find("Temp/PoolCoinPrefab").GetComponent<RectTransform>();
            m_NPCHPPrefabRectTransform = Transform.Find("Temp/NPCHPPrefab").GetComponent<RectTransform>();
            m_SelfHPPrefabRectTransform = Transform.Find("Temp/SelfHPPrefab").GetComponent<RectTransform>();
            m_SelfHandCardPrefabImage = Transform.Find("Temp/SelfHandCardPrefab").GetComponent<Image>();
            m_NPCHandCardPrefabImage = Transform.Find("Temp/NPCHandCardPrefab").GetComponent<Image>();
            m_ReplyFX_NPCRectTransform = Transform.Find("Temp/ReplyFX_NPC").GetComponent<RectTransform>();
            m_ReplyFX_SelfRectTransform = Transform.Find("Temp/ReplyFX_Self").GetComponent<RectTransform>();
            m_HitFX_SelfRectTransform = Transform.Find("Temp/HitFX_Self").GetComponent<RectTransform>();
            m_HitFX_NPCRectTransform = Transform.Find("Temp/HitFX_NPC").GetComponent<RectTransform>();
            m_Coin_FXRectTransform = Transform.Find("Temp/Coin_FX").GetComponent<RectTransform>();
            m_PlayCard_FXRectTransform = Transform.Find("Temp/PlayCard_FX").GetComponent<RectTransform>();
            m_HeroChange_FXRectTransform = Transform.Find("Temp/HeroChange_FX").GetComponent<RectTransform>();
            m_EquipDisapear_FXRectTransform = Transform.Find("Temp/EquipDisapear_FX").GetComponent<RectTransform>();
            m_EquipApear_FXRectTransform = Transform.Find("Temp/EquipApear_FX").GetComponent<RectTransform>();
            m_EffectFlyRootRectTransform = Transform.Find("EffectFlyRoot").GetComponent<RectTransform>();
            m_SelfTouzi3DRootRectTransform = Transform.Find("SelfTouzi3DRoot").GetComponent<RectTransform>();
            m_NPCTouzi3DRootRectTransform = Transform.Find("NPCTouzi3DRoot").GetComponent<RectTransform>();
            m_VSRootImage = Transform.Find("VSRoot").GetComponent<Image>();
            m_VSTopRectTransform = Transform.Find("VSRoot/VSTop").GetComponent<RectTransform>();
            m_VSTopLabelTextMeshProUGUI = Transform.Find("VSRoot/VSTop/VSTopLabel").GetComponent<TextMeshProUGUI>();
            m_NPCBrandImage = Transform.Find("VSRoot/NPCBrand").GetComponent<Image>();
            m_NPCVSLabelTextMeshProUGUI = Transform.Find("VSRoot/NPCBrand/NPCVSLabel").GetComponent<TextMeshProUGUI>();
            m_SelfBrandImage = Transform.Find("VSRoot/SelfBrand").GetComponent<Image>();
            m_SelfVSLabelTextMeshProUGUI = Transform.Find("VSRoot/SelfBrand/SelfVSLabel").GetComponent<TextMeshProUGUI>();
            m_VSIconImage = Transform.Find("VSRoot/VSIcon").GetComponent<Image>();
            m_MidTipImage = Transform.Find("MidTip").GetComponent<Image>();
            m_MidTIPRootImage = Transform.Find("MidTip/MidTIPRoot").GetComponent<Image>();
            m_TipLabelTextMeshProUGUI = Transform.Find("MidTip/MidTIPRoot/TipLabel").GetComponent<TextMeshProUGUI>();
            m_HarvestRootImage = Transform.Find("HarvestRoot").GetComponent<Image>();
            m_HarvestTitleRectTransform = Transform.Find("HarvestRoot/HarvestTitle").GetComponent<RectTransform>();
            m_HarvestLabelTextMeshProUGUI = Transform.Find("HarvestRoot/HarvestTitle/HarvestLabel").GetComponent<TextMeshProUGUI>();
            m_DrawCardButton = Transform.Find("HarvestRoot/DrawCard").GetComponent<Button>();
            m_DrawCardDescTextMeshProUGUI = Transform.Find("HarvestRoot/DrawCard/DrawCardDesc").GetComponent<TextMeshProUGUI>();
            m_GetCoinButton = Transform.Find("HarvestRoot/GetCoin").GetComponent<Button>();
            m_GetCoinDescTextMeshProUGUI = Transform.Find("HarvestRoot/GetCoin/GetCoinDesc").GetComponent<TextMeshProUGUI>();
            m_DetailImage = Transform.Find("Detail").GetComponent<Image>();
            m_DetailTitleTextMeshProUGUI = Transform.Find("Detail/DetailTitle").GetComponent<TextMeshProUGUI>();
            m_CurDetailIconImage = Transform.Find("Detail/CurDetailIcon").GetComponent<Image>();
            m_CurDetailDescTextMeshProUGUI = Transform.Find("Detail/CurDetailDesc").GetComponent<TextMeshProUGUI>();
            m_IKnowDetailButton = Transform.Find("Detail/IKnowDetail").GetComponent<Button>();
            m_AnswerImage = Transform.Find("Answer").GetComponent<Image>();
            m_AnswerCountTitleTextMeshProUGUI = Transform.Find("Answer/AnswerCountTitle").GetComponent<TextMeshProUGUI>();
            m_AnswerIconImage = Transform.Find("Answer/AnswerIcon").GetComponent<Image>();
            m_AnswerDescTextMeshProUGUI = Transform.Find("Answer/AnswerDesc").GetComponent<TextMeshProUGUI>();
            m_AnswerToThrowButton = Transform.Find("Answer/AnswerToThrow").GetComponent<Button>();
            m_SkipAnswerButton = Transform.Find("Answer/SkipAnswer").GetComponent<Button>();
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
        /// Runs once, before the first open. The card back sprite is fetched here so that every
        /// face-down NPC heap card can reuse the same sprite.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            cardBackSprite = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas").GetSprite("Img_CardGame_Back");
            //认输点击
            m_SurrenderButton.AddBtnListenerWithAudio(() =>
            {
                // Stops the fixed-update loop before closing. Closing then runs OnClose, which
                // removes the listeners and ends the game.
                asyncUpdateGameSource.SafeCancel();
                CoreHotFix.UI.Close(this, null, null, false, false);
            });
        }

        /// <summary>
        /// Order matters here. Listeners go in first so events raised while the game starts are
        /// heard. The UI is reset before any event can add to it. curLifePlayer, the NPC side's
        /// LifePlayer, is set before the game starts, because the VS intro and name titles read it.
        /// </summary>
        public override void OnOpen(object userData)
        {
            RegisterMsg();
            ResetGameUI();
            curLifePlayer = (LifePlayer)userData;
            GameEntry();
            base.OnOpen(userData);
        }

        /// <summary>
        /// RemoveMsg runs before EndGame, so events raised while the game ends no longer reach this
        /// panel.
        /// </summary>
        public override void OnClose(object userData, System.Action closeComplete)
        {
            RemoveMsg();
            CardGame.EndGame();
            base.OnClose(userData, closeComplete);
        }

        /// <summary>
        /// Returns the table to its start layout: empty hero and equipment slots, draw counts of 9,
        /// no coins held, a full pool of 25, 10 HP per side and zero prestige. Hands, heaps, flying
        /// effects and dice are also cleared. It cancels the name-title countdown and zeroes the
        /// dealt-card count that StartCardProcedure waits on.
        /// </summary>
        private void ResetGameUI()
        {
            midCountDownSource?.SafeCancel();
            
            gameStartGetCardNum = 0;
                
            SetSelfHero(null);
            SetNPCHero(null);
            SetNPCWeapon(null);
            SetNPCBarde(null);
            SetSelfWeapon(null);
            SetSelfBarde(null);

            m_MidTipImage.gameObject.SetActive(false);
            
            // Start values are written directly rather than read from the game. GenerateHandCardUI
            // and OnShuffle update the draw counts later, and MoneyChange events update the coin
            // counts.
            m_NPCDrawCardsNumTextMeshProUGUI.text = "9";
            m_SelfDrawCardsNumTextMeshProUGUI.text = "9";
            m_NPCCoinsNumTextMeshProUGUI.text = "0";
            m_SelfCoinsNumTextMeshProUGUI.text = "0";

            ResetCoinPool();
            ResetHP();
            ResetPrestige();
            
            chooseTouziIndex.Clear();
            touziList.Clear();
            
            m_NPCHandCardsRootRectTransform.ClearChilds();
            m_SelfHandCardsRootRectTransform.ClearChilds();

            m_SelfLeaveCardsScrollScrollRect.content.ClearChilds();
            m_NPCLeaveCardsScrollScrollRect.content.ClearChilds();
            
            m_EffectFlyRootRectTransform.ClearChilds();

            // The lists are replaced rather than cleared, so HandCardData entries from the last
            // match go away together with their cleared instances.
            myHandCardDatas = new List<HandCardData>();
            npcHandCardDatas = new List<HandCardData>();
            // SetReThrough(false) also empties touziList and chooseTouziIndex and disables the
            // dice button. SetRoundEnd(false) leaves the round-end button inert with no listener.
            SetReThrough(false);
            SetRoundEnd(false);

            m_SelfTouzi3DRootRectTransform.ActiveChilds(false);
            m_NPCTouzi3DRootRectTransform.ActiveChilds(false);
        }

        /// <summary>
        /// Builds a new procedure from two pools, one from each DrawCardsPool call, and starts it.
        /// Without a CardGameDatabase, CardGame keeps its previous value and no game starts.
        /// </summary>
        private void GameEntry()
        {
            var cardGameDatabase = DatabaseSet.GetDatabase<CardGameDatabase>();
            if (cardGameDatabase)
            {
                CardGame = new CardGameProcedure(cardGameDatabase.DrawCardsPool(),cardGameDatabase.DrawCardsPool());
                CardGame.StartGame();
            }
        }

        /// <summary>
        /// Each CardGameEvent id is paired with one handler. RemoveMsg lists the same pairs so a
        /// closed panel is not called again. Detail requests come through a separate string-keyed
        /// event, raised by a hand card's long touch.
        /// </summary>
        private void RegisterMsg()
        {
            CardGameEvent.ListenEvent(CardGameEvent.GameStart, OnGameStart);
            CardGameEvent.ListenEvent(CardGameEvent.PickCard, OnGetCard);
            CardGameEvent.ListenEvent(CardGameEvent.RemoveHoldCard, OnRemoveHoldCard);
            CardGameEvent.ListenEvent(CardGameEvent.RemoveEquipCard, OnRemoveEquipCard);
            CardGameEvent.ListenEvent(CardGameEvent.StateChanged, OnStateChanged);
            CardGameEvent.ListenEvent(CardGameEvent.GotBelongCardOutside, OnGotBelongCardOutside);
            CardGameEvent.ListenEvent(CardGameEvent.EquipWeapon, OnEquipWeapon);
            CardGameEvent.ListenEvent(CardGameEvent.EquipBarde, OnEquipBarde);
            CardGameEvent.ListenEvent(CardGameEvent.BecomeHero, OnBecomeHero);
            CardGameEvent.ListenEvent(CardGameEvent.Shuffle, OnShuffle);
            CardGameEvent.ListenEvent(CardGameEvent.MoneyChange, OnMoneyChange);
            CardGameEvent.ListenEvent(CardGameEvent.HPChange, OnHPChange);
            CardGameEvent.ListenEvent(CardGameEvent.PrestigeChange, OnPrestigeChange);
            CardGameEvent.ListenEvent(CardGameEvent.Through, OnThroughDice);
            CardGameEvent.ListenEvent(CardGameEvent.NeedDropCard, OnNeedDropCard);
            CardGameEvent.ListenEvent(CardGameEvent.DropCard, OnDropCard);
            CardGameEvent.ListenEvent(CardGameEvent.AutoDropCard, OnAutoDropCard);
            CardGameEvent.ListenEvent(CardGameEvent.AutoChoseHarvestOutOfTime, OnAutoChoseHarvestOutOfTime);
            CardGameEvent.ListenEvent(CardGameEvent.ReThrough, OnReThrough);
            CardGameEvent.ListenEvent(CardGameEvent.PlayCard, OnNPCPlayCard);
            CardGameEvent.ListenEvent(CardGameEvent.UseWeapon, OnUseWeapon);
            CardGameEvent.ListenEvent(CardGameEvent.UseBarde, OnUseBarde);
            CardGameEvent.ListenEvent(CardGameEvent.EnterGotCardStage, OnEnterGotCardStage);
            
            //lifeEvent
            "CardGameShowDetail".LifeEventDispatcherRegiter(OnShowDetail);
        }

        private void RemoveMsg()
        {
            CardGameEvent.RemoveListenr(CardGameEvent.GameStart, OnGameStart);
            CardGameEvent.RemoveListenr(CardGameEvent.PickCard, OnGetCard);
            CardGameEvent.RemoveListenr(CardGameEvent.RemoveHoldCard, OnRemoveHoldCard);
            CardGameEvent.RemoveListenr(CardGameEvent.RemoveEquipCard, OnRemoveEquipCard);
            CardGameEvent.RemoveListenr(CardGameEvent.StateChanged, OnStateChanged);
            CardGameEvent.RemoveListenr(CardGameEvent.GotBelongCardOutside, OnGotBelongCardOutside);
            CardGameEvent.RemoveListenr(CardGameEvent.EquipWeapon, OnEquipWeapon);
            CardGameEvent.RemoveListenr(CardGameEvent.EquipBarde, OnEquipBarde);
            CardGameEvent.RemoveListenr(CardGameEvent.BecomeHero, OnBecomeHero);
            CardGameEvent.RemoveListenr(CardGameEvent.Shuffle, OnShuffle);
            CardGameEvent.RemoveListenr(CardGameEvent.MoneyChange, OnMoneyChange);
            CardGameEvent.RemoveListenr(CardGameEvent.HPChange, OnHPChange);
            CardGameEvent.RemoveListenr(CardGameEvent.PrestigeChange, OnPrestigeChange);
            CardGameEvent.RemoveListenr(CardGameEvent.Through, OnThroughDice);
            CardGameEvent.RemoveListenr(CardGameEvent.NeedDropCard, OnNeedDropCard);
            CardGameEvent.RemoveListenr(CardGameEvent.DropCard, OnDropCard);
            CardGameEvent.RemoveListenr(CardGameEvent.AutoDropCard, OnAutoDropCard);
            CardGameEvent.RemoveListenr(CardGameEvent.AutoChoseHarvestOutOfTime, OnAutoChoseHarvestOutOfTime);
            CardGameEvent.RemoveListenr(CardGameEvent.ReThrough, OnReThrough);
            CardGameEvent.RemoveListenr(CardGameEvent.PlayCard, OnNPCPlayCard);
            CardGameEvent.RemoveListenr(CardGameEvent.UseWeapon, OnUseWeapon);
            CardGameEvent.RemoveListenr(CardGameEvent.UseBarde, OnUseBarde);
            CardGameEvent.RemoveListenr(CardGameEvent.EnterGotCardStage, OnEnterGotCardStage);

            //lifeEvent
            "CardGameShowDetail".LifeEventRemoveListener(OnShowDetail);
        }

        /// <summary>
        /// The sender here is the InGameCardData that HandCardData.SetDisable passes when the long
        /// touch fires.
        /// </summary>
        private void OnShowDetail(object sender, EventArgs args)
        {
            OpenDetailWindow((InGameCardData)sender);
        }

        /// <summary>
        /// async void handler. It waits for the VS intro, starts the update loop, and then tells
        /// the game the intro is done by raising GameStartDone.
        /// </summary>
        private async void OnGameStart(object sender, EventArgs args)
        {
            await VSAnim();
            
            ContinueGame();
            DebugHandler("对战VS动画完成");
            CardGameEvent.RaiseEvent(CardGameEvent.GameStartDone,null);
        }

        private CardGameProcedure CardGame;
        
        /// <summary>
        /// PlayCard raised by the player's own hand cards also reaches this handler, carrying only
        /// an index and a flag. That is why self senders return before the third payload item is
        /// read. For the NPC, the latest non-null card config is saved for the response prompt.
        /// </summary>
        private void OnNPCPlayCard(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            if (curPlayer.IsPlayerSelf)
            {
                return;
            }
            var cardData = (CardData)ConvetEventArgs(args)[2];
            if (cardData != null)
            {
                npcLastCard = cardData;
            }
        }

        /// <summary>
        /// Every PickCard event, for either side, adds one hand card UI and increments
        /// gameStartGetCardNum. StartCardProcedure waits until that count reaches 6.
        /// </summary>
        private void OnGetCard(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var cardData =(InGameCardData)ConvetEventArgs(args)[0];
            DebugHandler($"获得卡片=>{cardData.CardConfig.Name}");
            GenerateHandCardUI(cardData,curPlayer);
            gameStartGetCardNum++;
        }

        /// <summary>
        /// Clones the side's hand-card template into its hand root and updates that side's draw
        /// count. The player's own cards get their face, requirement text and a fully interactive
        /// HandCardData. NPC cards keep the template's look and get the data-only HandCardData.
        /// </summary>
        private void GenerateHandCardUI(InGameCardData cardData,InGamePlayer player)
        {
           var isSelf = player.IsPlayerSelf;
           var prefab = isSelf ? m_SelfHandCardPrefabImage.gameObject : m_NPCHandCardPrefabImage.gameObject;
           var parent = isSelf ? m_SelfHandCardsRootRectTransform : m_NPCHandCardsRootRectTransform;
           var ins = Instantiate(prefab, parent);
           (isSelf ? m_SelfDrawCardsNumTextMeshProUGUI : m_NPCDrawCardsNumTextMeshProUGUI).text = (player.DrawnCards.Count - 1).ToString();
           if (isSelf)
           {
               var requirements = cardData.CardConfig.UseRequirement;
               // When requirements exist, the Test overlay lists the card name, a heading line and
               // one GetRequireDesc line per requirement. With none, the overlay is hidden.
               if (requirements.Count > 0)
               {
                   var title =  $"《{cardData.CardConfig.Name}》\n条件\n";
                   foreach (var requirement in requirements)
                   {
                       title += $"{requirement.GetRequireDesc()}\n";
                   }

                   var desctemp = ins.transform.Find("Test/Desc").GetComponent<TextMeshProUGUI>();
                   desctemp.text = title;
               }
               else
               { 
                   ins.transform.Find("Test").gameObject.SetActive(false);
               }
               // The face sprite is loaded at 222 by 310 without awaiting, so the card may show
               // its template image for a moment.
               cardData.CardConfig.Icon.LoadSprite(ins.GetComponent<Image>(), new Vector2(222, 310)).Forget();
               myHandCardDatas.Add(new HandCardData(
                   player, 
                   cardData,
                   ins,
                   () =>
                   {
                       CardGameEvent.RaiseEvent(CardGameEvent.PlayCard,player,player.HoldCards.IndexOf(cardData),false);
                   RefreshAllMyHandCardsPlayMode();
                   },
                   m_CardTablePanelCanvas.GetComponent<RectTransform>(),
                   m_SelfHandCardsRootHorizontalLayoutGroup,
                   m_SelfHandCardsRootRectTransform,
                   m_PlayCard_FXRectTransform, 
                   m_EffectFlyRootRectTransform));
           }
           else
           {
               // NPC hand cards get no play, drop or detail handling. Only myHandCardDatas
               // receives SetPlay, SetDrop and SetDisable, which need the components that the full
               // constructor adds.
               npcHandCardDatas.Add(new HandCardData(player, cardData, ins));
           }
        }

        /// <summary>
        /// The second payload flag is inverted into needInLeftHeap. When the flag is false the card
        /// goes to its owner's heap; when it is true the card's effect flies off the table.
        /// </summary>
        private void OnRemoveHoldCard(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var eventArgs = ConvetEventArgs(args);
            var cardData = (InGameCardData)eventArgs[0];
            bool needInLeftHeap = !(bool)eventArgs[1];
            DebugHandler($"删除手牌卡牌=>{cardData.CardConfig.Name}");
            DeleteHandCard(curPlayer, cardData,needInLeftHeap);
        }

        /// <summary>
        /// Empties the slot the card occupied. For equip cards, MilitaryGear clears the Barde slot
        /// and Weapon clears the weapon slot; a Hero-type card clears the hero image. isPlayCard
        /// only changes the log text.
        /// </summary>
        private void OnRemoveEquipCard(object sender,EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var eventArgs = ConvetEventArgs(args);
            var cardData =(InGameCardData)eventArgs[0];
            var isPlayCard = (bool)eventArgs[1];
            var cardconfig = cardData.CardConfig;
            DebugHandler($"{cardconfig.Name} {(isPlayCard ? "弃用到场外动画":"到弃牌堆动画")}");
            if (cardconfig is EquipCardData id)
            {
                if (id.EquipType == EnumEquipType.MilitaryGear )
                {
                    if (curPlayer.IsPlayerSelf)
                    {
                        SetSelfBarde(null);
                    }
                    else
                    {
                        SetNPCBarde(null);
                    }
                }
                else if(id.EquipType == EnumEquipType.Weapon )
                {
                    if (curPlayer.IsPlayerSelf)
                    {
                        SetSelfWeapon(null);
                    }
                    else
                    {
                        SetNPCWeapon(null);
                    }
                }
            }
            else if (cardconfig.CardType == EnumCardType.Hero)
            {
                if (curPlayer.IsPlayerSelf)
                {
                    SetSelfHero(null);
                }
                else
                {
                    SetNPCHero(null);
                }
            }
        }

        /// <summary>
        /// Removes one hand card's UI and animates the fly effect that PlayMethod named CardEffect_
        /// plus the card name. With needInLeftHeap, a small card is added to the owner's heap
        /// scroll; otherwise the effect flies off the table. When no child has that name, Find
        /// returns null, the animation methods return at once, and only the heap card appears.
        /// </summary>
        private void DeleteHandCard(InGamePlayer player,InGameCardData cardData,bool needInLeftHeap = false,bool isDrop = false)
        {
            var ls = player.IsPlayerSelf ? myHandCardDatas : npcHandCardDatas;
            // Matched by reference. A card not found in the list is skipped, but the heap and
            // effect steps still run.
            var del = ls.Find(o => o.CardData == cardData);
            if (del != null)
            {
                ls.Remove(del);
                Destroy(del.Ins);
            }
            
            var fxIns = m_EffectFlyRootRectTransform.transform.Find($"CardEffect_{cardData.CardConfig.Name}");
            if (needInLeftHeap)
            { 
                var target = player.IsPlayerSelf ? m_SelfLeaveCardsScrollScrollRect.content: m_NPCLeaveCardsScrollScrollRect.content;
                var cardPrefab = Instantiate(m_LeaveCardPrefabImage, target);
                // A heap card is face up for the player's own cards and for any dropped card, and
                // face down with the shared back sprite otherwise. Only face-up heap cards get the
                // long touch that opens the detail window.
                if (player.IsPlayerSelf || isDrop)
                {
                    cardData.CardConfig.Icon.LoadSprite(cardPrefab, new Vector2(85f, 118.7f)).Forget(); 
                    cardPrefab.gameObject.GetOrAddComponent<LongTouchUtil>().Init(()=>OpenDetailWindow(cardData), EnumLongTouchFillPos.Top, EnumLongTouchFill.Radial);
                }
                else
                {
                    cardPrefab.sprite = cardBackSprite;
                }
                // Not awaited; the heap card is already in place when the effect starts moving.
                _ = FlyToHeapAnim(fxIns, player.IsPlayerSelf);
            }
            else
            {
                _= FlyOutSideAnim(fxIns, player.IsPlayerSelf);
            }
        }

        /// <summary>
        /// Slides the effect linearly in 0.5 s to x -478, with y -73 for the player or 73 for the
        /// NPC, then destroys it. The tween's wait is tied to the object's destroy token, so
        /// destroying the effect early ends the wait.
        /// </summary>
        private async UniTask FlyToHeapAnim(Transform ins, bool isPlayerSelf)
        {
            if (ins == null) return;
            var target = ins.GetComponent<RectTransform>();
            await target.DOAnchorPos(new Vector2(-478, isPlayerSelf ? -73 : 73), 0.5f).SetEase(Ease.Linear)
                .WithCancellation(cancellationToken: target.gameObject.GetCancellationTokenOnDestroy());
            DebugHandler($"飞到牌堆完成","特效动画");
            Destroy(target.gameObject);
        }
        
        /// <summary>
        /// Moves the effect left to x -900 on its current row in 0.5 s, then destroys it.
        /// </summary>
        private async UniTask FlyOutSideAnim(Transform ins, bool isPlayerSelf)
        {
            if (ins == null) return;
            var target = ins.GetComponent<RectTransform>();

            await target.DOAnchorPos(new Vector2(-900, target.anchoredPosition.y), 0.5f).SetEase(Ease.Linear)
                .WithCancellation(cancellationToken: target.gameObject.GetCancellationTokenOnDestroy());
            DebugHandler($"飞到场外动画完成","特效动画");
            Destroy(target.gameObject);
        }

        /// <summary>
        /// A card gained from outside the field gets a hand card UI like a draw does, but it does
        /// not add to gameStartGetCardNum.
        /// </summary>
        private void OnGotBelongCardOutside(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var cardData =(InGameCardData)ConvetEventArgs(args)[0];
            DebugHandler($"从场外获得卡牌：{cardData.CardConfig.Name}");
            GenerateHandCardUI(cardData,curPlayer);
        }

        /// <summary>
        /// After a shuffle, the side's draw count reads 9 again and its heap scroll is emptied, the
        /// same values ResetGameUI sets at the start.
        /// </summary>
        private void OnShuffle(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
                DebugHandler($"洗牌");

            (curPlayer.IsPlayerSelf ? m_SelfDrawCardsNumTextMeshProUGUI : m_NPCDrawCardsNumTextMeshProUGUI).text = "9";
            (curPlayer.IsPlayerSelf ? m_SelfLeaveCardsScrollScrollRect : m_NPCLeaveCardsScrollScrollRect).content
                .ClearChilds();
        }

        /// <summary>
        /// Only the player's hand switches to drop mode; the NPC's hand has no interaction.
        /// </summary>
        private void OnNeedDropCard(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            if (curPlayer.IsPlayerSelf)
            {
                DebugHandler($"需要弃牌");
                RefreshAllMyHandCardsDropMode();
            }
        }

        /// <summary>
        /// Manual and automatic drops share DropCardUIHandler. The SetDrop slide-out raises this
        /// same DropCard event, so a player's drop lands here as well.
        /// </summary>
        private void OnDropCard(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            DebugHandler($"弃牌");
            DropCardUIHandler(sender,args);
        }
        
        private void OnAutoDropCard(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            DebugHandler($"自动弃牌");
            DropCardUIHandler(sender,args);
        }

        /// <summary>
        /// Passing isDrop as true makes even an NPC card show face up in its heap, with a detail
        /// long touch.
        /// </summary>
        private void DropCardUIHandler(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var cardData =(InGameCardData)ConvetEventArgs(args)[0];
            DeleteHandCard(curPlayer,cardData,true,true);
        }
        
        /// <summary>
        /// Each of the three helpers applies one mode to every own hand card. For SetPlay, the
        /// card's own state can override this.
        /// </summary>
        private void DisableAllMyHandCards()
        {
            myHandCardDatas.ForEach(o=>o.SetDisable());
        }
        
        private void RefreshAllMyHandCardsPlayMode()
        {
            myHandCardDatas.ForEach(o=>o.SetPlay());
        }
        
        private void RefreshAllMyHandCardsDropMode()
        {
            myHandCardDatas.ForEach(o=>o.SetDrop());
        }
        
        /// <summary>
        /// The first payload item is either a period, which redraws the turn controls, or a stage.
        /// Exit stops the update loop and closes the panel, and StartGame begins the wait for
        /// dealing. Other stages are only logged.
        /// </summary>
        private void OnStateChanged(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var obj = ConvetEventArgs(args)[0];
            if (obj is CardGameProcedure.EnumGamePeriod e)
            {
                RefreshGamePeriod(curPlayer,e);
            }
            else if (obj is EnumCardGameStage state)
            {
                DebugHandler($"{state}","GameStage");
                if (state == EnumCardGameStage.Exit)
                {
                    asyncUpdateGameSource.SafeCancel();
                    CoreHotFix.UI.Close(this, null, null, false, false);//退出状态
                }
                else if (state ==  EnumCardGameStage.StartGame)
                {
                    _ = StartCardProcedure();
                }
            }
        }

        /// <summary>
        /// Counts PickCard events since the last reset; only StartCardProcedure reads it.
        /// </summary>
        private int gameStartGetCardNum = 0;
        /// <summary>
        /// Pauses the game and polls each frame until six cards have been dealt. It then shows the
        /// first-move tip for two seconds, resumes the game and raises GameStartCardDone.
        /// </summary>
        private async UniTask StartCardProcedure()
        {
            PauseGame();
            await UniTask.WaitUntil(() => gameStartGetCardNum >= 6);
            DebugHandler("发卡完成","发卡流程");
            await ShowGameStartMidTip();
            ContinueGame();
            CardGameEvent.RaiseEvent(CardGameEvent.GameStartCardDone,null);
        }

        /// <summary>
        /// Entering the draw stage locks the player's hand into the disabled, long-touch-only
        /// state.
        /// </summary>
        private void OnEnterGotCardStage(object sender, EventArgs args)
        {
            DisableAllMyHandCards();
        }

        /// <summary>
        /// Removes the hand card without a heap entry, then hands its fly effect to EquipCardAnim
        /// and fills the weapon slot in the callback. The callback reads sender again rather than
        /// curPlayer, because curPlayer is shared and other events may overwrite it during the 3 s
        /// effect.
        /// </summary>
        private void OnEquipWeapon(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var cardData = (InGameCardData)ConvetEventArgs(args)[0];
            DebugHandler($"装备武器卡牌：{cardData.CardConfig.Name}");
            DeleteHandCard(curPlayer, cardData);
            var fxIns = m_EffectFlyRootRectTransform.transform.Find($"CardEffect_{cardData.CardConfig.Name}");
            _= EquipCardAnim(fxIns, curPlayer.IsPlayerSelf,cardData,()=>
            {
                if (((InGamePlayer)sender).IsPlayerSelf)
                {
                    SetSelfWeapon(cardData);
                }
                else
                {
                    SetNPCWeapon(cardData);
                }
            });
        }

        /// <summary>
        /// Replaces the fly effect with the disappear effect at the same anchored position and
        /// textures its card model with the icon through the _BaseMap property. After 3 s it
        /// destroys the effect and only then runs callback. Returns at once when ins is null.
        /// </summary>
        private async UniTask EquipCardAnim(Transform ins, bool isPlayerSelf, InGameCardData cardData, Action callback)
        {
            if (ins == null) return;
            var target = ins.GetComponent<RectTransform>();
            var equipFxIns = Instantiate(m_EquipDisapear_FXRectTransform, m_EffectFlyRootRectTransform);
            equipFxIns.anchoredPosition = target.anchoredPosition;
            Destroy(target.gameObject);
            var renderer = equipFxIns.transform.Find("Card/card").GetComponent<Renderer>();
            cardData.CardConfig.Icon.ConvertTex(tex => renderer.material.SetTexture("_BaseMap", tex)).Forget();
            await UniTask.Delay(3000);
            Destroy(equipFxIns.gameObject);
            DebugHandler($"装备流程动画完成","特效动画");

            callback?.Invoke();
        }

        /// <summary>
        /// Null shows the empty-slot image. Otherwise it shows the icon, spawns an appear effect
        /// under it, loads the sprite at 172 by 240 and rebuilds one time marker per LeftCount, so
        /// a weapon with 3 uses left shows 3 markers. The other three slot setters repeat these
        /// steps for their own slot.
        /// </summary>
        private void SetNPCWeapon(InGameCardData cardData)
        {
            var isEmpty = cardData == null;
            m_NPCWeaponNoImage.gameObject.SetActive(isEmpty);
            m_NPCWeaponIconImage.gameObject.SetActive(!isEmpty);
            if (!isEmpty)
            {
                Instantiate(m_EquipApear_FXRectTransform, m_NPCWeaponIconImage.transform);
                cardData.CardConfig.Icon.LoadSprite(m_NPCWeaponIconImage, new Vector2(172f, 240)).Forget();
                m_NPCWeaponLeftTimeRectTransform.ClearChilds();
                for (int i = 0; i < cardData.LeftCount; i++)
                {
                    Instantiate(m_TimePrefabRectTransform.gameObject, m_NPCWeaponLeftTimeRectTransform);
                }
            }
        }
        
        private void SetSelfWeapon(InGameCardData cardData)
        {
            var isEmpty = cardData == null;
            m_SelfWeaponNoImage.gameObject.SetActive(isEmpty);
            m_SelfWeaponIconImage.gameObject.SetActive(!isEmpty);
            if (!isEmpty)
            {
                Instantiate(m_EquipApear_FXRectTransform, m_SelfWeaponIconImage.transform);
                cardData.CardConfig.Icon.LoadSprite(m_SelfWeaponIconImage, new Vector2(172f, 240)).Forget();
                m_SelfWeaponLeftTimeRectTransform.ClearChilds();
                for (int i = 0; i < cardData.LeftCount; i++)
                {
                    Instantiate(m_TimePrefabRectTransform.gameObject, m_SelfWeaponLeftTimeRectTransform);
                }
            }
        }
        
        /// <summary>
        /// Only the marker row changes. It is cleared and rebuilt from the card's current
        /// LeftCount, for example going from 3 markers to 2 after a use.
        /// </summary>
        private void OnUseWeapon(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var cardData = (InGameCardData)ConvetEventArgs(args)[0];
            DebugHandler($"使用武器卡牌：{cardData.CardConfig.Name}");
            var leftTime = curPlayer.IsPlayerSelf ? m_SelfWeaponLeftTimeRectTransform : m_NPCWeaponLeftTimeRectTransform;
            leftTime.ClearChilds();
            for (int i = 0; i < cardData.LeftCount; i++)
            {
                Instantiate(m_TimePrefabRectTransform.gameObject, leftTime);
            }
        }
        
        /// <summary>
        /// Same flow as OnEquipWeapon, filling the Barde slot of the sender's side.
        /// </summary>
        private void OnEquipBarde(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var cardData = (InGameCardData)ConvetEventArgs(args)[0];
            DebugHandler($"装备防具卡牌：{cardData.CardConfig.Name}");
            DeleteHandCard(curPlayer, cardData);
            var fxIns = m_EffectFlyRootRectTransform.transform.Find($"CardEffect_{cardData.CardConfig.Name}");
            _= EquipCardAnim(fxIns, curPlayer.IsPlayerSelf,cardData,()=>
            {
                if (((InGamePlayer)sender).IsPlayerSelf)
                {
                    SetSelfBarde(cardData);
                }
                else
                {
                    SetNPCBarde(cardData);
                }
            });
        }

        private void SetSelfBarde(InGameCardData cardData)
        {
            var isEmpty = cardData == null;
            m_SelfBardeNoImage.gameObject.SetActive(isEmpty);
            m_SelfBardeIconImage.gameObject.SetActive(!isEmpty);
            if (!isEmpty)
            {
                Instantiate(m_EquipApear_FXRectTransform, m_SelfBardeIconImage.transform);
                cardData.CardConfig.Icon.LoadSprite(m_SelfBardeIconImage, new Vector2(172f, 240)).Forget();
                m_SelfBardeLeftTimeRectTransform.ClearChilds();
                for (int i = 0; i < cardData.LeftCount; i++)
                {
                    Instantiate(m_TimePrefabRectTransform.gameObject, m_SelfBardeLeftTimeRectTransform);
                }
            }
        }
        
        private void SetNPCBarde(InGameCardData cardData)
        {
            var isEmpty = cardData == null;

            m_NPCBardeNoImage.gameObject.SetActive(isEmpty);
            m_NPCBardeIconImage.gameObject.SetActive(!isEmpty);
            if (!isEmpty)
            {
                Instantiate(m_EquipApear_FXRectTransform, m_NPCBardeIconImage.transform);
                cardData.CardConfig.Icon.LoadSprite(m_NPCBardeIconImage, new Vector2(172f, 240)).Forget();
                m_NPCBardeLeftTimeRectTransform.ClearChilds();
                for (int i = 0; i < cardData.LeftCount; i++)
                {
                    Instantiate(m_TimePrefabRectTransform.gameObject, m_NPCBardeLeftTimeRectTransform);
                }
            }
        }
        
        
        /// <summary>
        /// Barde counterpart of OnUseWeapon: it rebuilds the Barde marker row from LeftCount.
        /// </summary>
        private void OnUseBarde(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var cardData = (InGameCardData)ConvetEventArgs(args)[0];
            DebugHandler($"使用装备卡牌：{cardData.CardConfig.Name}");
            var leftTime = curPlayer.IsPlayerSelf ? m_SelfBardeLeftTimeRectTransform : m_NPCBardeLeftTimeRectTransform;
            leftTime.ClearChilds();
            for (int i = 0; i < cardData.LeftCount; i++)
            {
                Instantiate(m_TimePrefabRectTransform.gameObject, leftTime);
            }
        }

        /// <summary>
        /// Removes the hand card without a heap entry and sends its fly effect along heroPath. The
        /// hero image is set only when that flight ends.
        /// </summary>
        private void OnBecomeHero(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var cardData = (InGameCardData)ConvetEventArgs(args)[0];
            DebugHandler($"装备英雄卡牌：{cardData.CardConfig.Name}");
            DeleteHandCard(curPlayer, cardData);
            var fxIns = m_EffectFlyRootRectTransform.transform.Find($"CardEffect_{cardData.CardConfig.Name}");
            _ = FlyToHeroLoad(fxIns,  curPlayer.IsPlayerSelf, cardData);
        }
        
        /// <summary>
        /// Replaces the fly effect with the hero-change effect at the same spot. It then moves it
        /// for 3 s through the heroPath points as a Catmull-Rom path with 20 subdivisions per
        /// segment, in local space under EffectFlyRoot. The hero slot is filled after the effect is
        /// destroyed.
        /// </summary>
        private async UniTask FlyToHeroLoad(Transform ins, bool isPlayerSelf, InGameCardData cardData)
        {
            if (ins == null) return;
            var target = ins.GetComponent<RectTransform>();
            var heroFxIns = Instantiate(m_HeroChange_FXRectTransform, m_EffectFlyRootRectTransform);
            heroFxIns.anchoredPosition = target.anchoredPosition;
            Destroy(target.gameObject);
            // Copied into an array because DOTween's Path constructor takes Vector3[].
            var path = new Vector3[heroPath.Count];
            for (int i = 0; i < heroPath.Count; i++)
            {
                path[i] = heroPath[i];
            }
            var tpath = new Path(PathType.CatmullRom, path, 20);
            await heroFxIns.DOLocalPath(tpath , 3, PathMode.Full3D)
                .WithCancellation( cancellationToken: heroFxIns.gameObject.GetCancellationTokenOnDestroy());
            DebugHandler($"飞到英雄卡槽动画完成","特效动画");
            Destroy(heroFxIns.gameObject);
            if (isPlayerSelf)
            {
                SetSelfHero(cardData);
            }
            else
            {
                SetNPCHero(cardData);
            }
        }
        
        /// <summary>
        /// Null hides the hero image; otherwise the icon loads at 195.04 by 247.56. Unlike the
        /// equipment slots, no appear effect is spawned.
        /// </summary>
        private void SetSelfHero(InGameCardData cardData)
        {
            var isEmpty = cardData == null;
            m_SelfHeroImage.gameObject.SetActive(!isEmpty);
            if (!isEmpty)
            {
                cardData.CardConfig.Icon.LoadSprite(m_SelfHeroImage ,new Vector2(195.04f, 247.56f)).Forget();
            }
        }
        
        private void SetNPCHero(InGameCardData cardData)
        {
            var isEmpty = cardData == null;
            m_NPCHeroImage.gameObject.SetActive(!isEmpty);
            if (!isEmpty)
            {
                cardData.CardConfig.Icon.LoadSprite(m_NPCHeroImage ,new Vector2(195.04f, 247.56f)).Forget();
            }
        }

        /// <summary>
        /// The payload's first item is the signed change, and the current total comes from the
        /// player's Money. CoinAnimProcedure redraws both the pool and this side's pile.
        /// </summary>
        private void OnMoneyChange(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
           // Casts args directly instead of going through ConvetEventArgs, so any other EventArgs
           // type throws here rather than being logged.
           var changedVal = (int)((object[])((CardGameEventArgs)args).EventArgs)[0];
            DebugHandler($"金钱变动： 当前数值=>{curPlayer.Money.Value}");
            _ = CoinAnimProcedure(changedVal, curPlayer);
        }

        /// <summary>
        /// Rebuilds the side's coin pile with one hold coin per unit of Money and sets the number
        /// label. The label's child name is passed to ClearChilds so the label is kept through the
        /// rebuild.
        /// </summary>
        private void UpdateRewardCoin(InGamePlayer player)
        {
            var target = player.IsPlayerSelf ? m_SelfCoinsRootRectTransform : m_NPCCoinsRootRectTransform;
            var target2 = player.IsPlayerSelf ? "SelfCoinsNum": "NPCCoinsNum";
            target.ClearChilds(new List<string>(){target2});
            for (int i = 0; i < player.Money.Value; i++)
            {
                Instantiate(m_HoldCoinPrefabRectTransform, target);
            }
            (player.IsPlayerSelf? m_SelfCoinsNumTextMeshProUGUI: m_NPCCoinsNumTextMeshProUGUI).text = player.Money.Value.ToString();
        }

        /// <summary>
        /// The default of -1 draws LeftMoney coins; any other argument draws 25, which
        /// ResetCoinPool relies on.
        /// </summary>
        private void UpdateCoinPool(int num = -1)
        {
            var len = num == -1 ?  CardGame.LeftMoney.Value : 25;
            m_GameCoinPoolRectTransform.ClearChilds();
            for (int i = 0; i < len; i++)
            {
                Instantiate(m_PoolCoinPrefabRectTransform.gameObject, m_GameCoinPoolRectTransform);
            }
        }

        private void ResetCoinPool()
        {
            UpdateCoinPool(25);
        }

        /// <summary>
        /// Plays one flying coin per unit of change. A gain of 3 flies 3 coins from the pool to the
        /// side's pile; a loss of 2 flies 2 from the pile to the pool. The source pile is redrawn
        /// before the coins land and the target pile after, so coins leave one place and appear in
        /// the other when the flights end.
        /// </summary>
        private async UniTask CoinAnimProcedure(int changeVal,InGamePlayer player)
        {
            var animTime = Mathf.Abs(changeVal);
            Transform start,end;
            if (changeVal > 0)
            {
                start = m_GameCoinPoolRectTransform.transform;
                end = player.IsPlayerSelf ? m_SelfCoinsRootRectTransform : m_NPCCoinsRootRectTransform;
            }
            else
            {
                start = player.IsPlayerSelf ? m_SelfCoinsRootRectTransform : m_NPCCoinsRootRectTransform;
                end =   m_GameCoinPoolRectTransform.transform;
            }
            // A change of 0 gives an empty array; WhenAll then finishes at once, and both piles
            // are still redrawn through the else branch.
            var tasks = new UniTask[animTime];
            for (int i = 0; i < animTime; i++)
            {
                // GenerateCoinEffect runs synchronously up to its tween, so each coin's start and
                // end points are read here, before either pile is redrawn.
                tasks[i] = GenerateCoinEffect(i,start,end);
            }
            // The flights are already moving; one frame passes before either pile is redrawn.
            await UniTask.WaitForEndOfFrame();
            if (changeVal > 0)
            {
                UpdateCoinPool();    
                await UniTask.WhenAll(tasks);
                UpdateRewardCoin(player);
                
            }
            else
            {
                UpdateRewardCoin(player);
                await UniTask.WhenAll(tasks);
                UpdateCoinPool();
            }
        }

        /// <summary>
        /// Spawns a coin effect on the panel canvas at the index-th coin counted from the end of
        /// the start pile. For example, index 0 of a 25-coin pool takes child 24 and index 2 takes
        /// child 22. The start pile needs more than index children, or GetChild throws. The coin
        /// moves linearly for 1 s and is then destroyed.
        /// </summary>
        private async UniTask GenerateCoinEffect(int index, Transform startRoot, Transform endRoot)
        {
            var target = Instantiate(m_Coin_FXRectTransform.gameObject, m_CardTablePanelCanvas.transform).GetComponent<RectTransform>();
            var startIdx = startRoot.childCount - 1  - index;
            var startObj = startRoot.GetChild(startIdx);
            target.anchoredPosition = ConvertLocalPos(startObj);
            Vector2 ep;
            // A player pile is recognised by matching names with the two coin roots. For the pool,
            // the last coin is the target, falling back to the pool's own position when it is
            // empty.
            if (endRoot.name == m_SelfCoinsRootRectTransform.name  || endRoot.name == m_NPCCoinsRootRectTransform.name )
            {
                ep = ConvertLocalPos(endRoot.GetChild(endRoot.childCount - 1));
            }
            else
            {
                ep = m_GameCoinPoolRectTransform.transform.childCount > 0 ? ConvertLocalPos(m_GameCoinPoolRectTransform.transform.GetChild(m_GameCoinPoolRectTransform.transform.childCount - 1))
                    : ConvertLocalPos(m_GameCoinPoolRectTransform.transform);
            }
            target.gameObject.SetActive(true);
            await target.DOAnchorPos(ep,1f).SetEase(Ease.Linear);
            Destroy(target.gameObject);
        }

        /// <summary>
        /// Maps an element's world position to the screen with Camera.main, then into the panel
        /// canvas rect's local space. The result is the anchoredPosition used for effects spawned
        /// directly under the canvas.
        /// </summary>
        private Vector2 ConvertLocalPos(Transform target)
        {
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, target.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle( m_CardTablePanelCanvas
                .GetComponent<RectTransform>(), screenPos, Camera.main, out Vector2 position);
            return position;
        }
        
        /// <summary>
        /// Plays the heal or hit number first, then rebuilds the side's HP pips to the current HP
        /// value.
        /// </summary>
        private void OnHPChange(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var changedVal = (int)((object[])((CardGameEventArgs)args).EventArgs)[0];
            DebugHandler($"血量变动：当前数值=>{curPlayer.HP.Value}");
            _ = SpawReplyHPEffect(changedVal, curPlayer.IsPlayerSelf);
            GenerateHP(curPlayer.IsPlayerSelf ? m_SelfHPPrefabRectTransform : m_NPCHPPrefabRectTransform, curPlayer.IsPlayerSelf
                ? m_SelfBloodRootRectTransform : m_NPCBloodRootRectTransform,curPlayer.HP.Value);
        }

        /// <summary>
        /// One prefab per point; a value of 0 or below leaves the root empty.
        /// </summary>
        private void GenerateHP(RectTransform prefab,RectTransform parent, int curval)
        {
            parent.ClearChilds();
            for (int i = 0; i < curval; i++)
            {
                Instantiate(prefab, parent);
            }
        }

        /// <summary>
        /// Both sides show 10 pips until the first HPChange redraws them from the game's values.
        /// </summary>
        private void ResetHP()
        {
            GenerateHP(m_SelfHPPrefabRectTransform,m_SelfBloodRootRectTransform, 10);
            GenerateHP(m_NPCHPPrefabRectTransform,m_NPCBloodRootRectTransform, 10);
        }

        /// <summary>
        /// A positive change uses the side's reply effect and shows +n; zero or negative uses the
        /// hit effect and shows -n. So -3 shows -3 and 0 shows -0. The effect instance is destroyed
        /// after 5 s.
        /// </summary>
        private async UniTask SpawReplyHPEffect(int changedVal, bool isPlayerSelf)
        {
            RectTransform spawPrefab;
            if (changedVal > 0)
            {
                spawPrefab = isPlayerSelf ? m_ReplyFX_SelfRectTransform : m_ReplyFX_NPCRectTransform;
            }
            else
            {
                spawPrefab = isPlayerSelf ? m_HitFX_SelfRectTransform : m_HitFX_NPCRectTransform;
            }
            var ins = Instantiate(spawPrefab.gameObject,m_CardTablePanelCanvas.transform);
            var textMeshProUGUI = ins.transform.Find("Numbers/Numbers01/Numbers02").GetComponent<TextMeshProUGUI>();
            textMeshProUGUI.text = $"{(changedVal >0 ? "+":"-")}{Mathf.Abs(changedVal)}";
            await UniTask.Delay(5000);
            Destroy(ins);
        }
        
        /// <summary>
        /// The bar fills as the current prestige over 20; for example, 5 gives 0.25 and 20 fills
        /// it. The change value is read but not used; the bar follows the total.
        /// </summary>
        private void OnPrestigeChange(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            var changedVal = (int)((object[])((CardGameEventArgs)args).EventArgs)[0];
            var current = curPlayer.Prestige.Value;
            DebugHandler($"声望变动：=> 当前数值=>{current}");
            var fill =  curPlayer.IsPlayerSelf ? m_SelfPrestigeImage : m_NPCPrestigeImage;
            var fillVal = current * 1f / 20;
            fill.fillAmount = fillVal;
            SetPrestigeTag(current, fillVal, curPlayer.IsPlayerSelf);
        }
        
        /// <summary>
        /// Moves the tag along its bar. x stays at -24.1, and y is 662 times the fill for the
        /// player and -662 times for the NPC, so a fill of 0.25 places the tags at 165.5 and
        /// -165.5.
        /// </summary>
        private void SetPrestigeTag(int val,float percent ,bool isPlayerSelf)
        {
            (isPlayerSelf ? m_SelfPrestigeTagNumTextMeshProUGUI:m_NPCPrestigeTagNumTextMeshProUGUI).text = val.ToString();
            var ins = isPlayerSelf ?  m_SelfPrestigeTagRectTransform : m_NPCPrestigeTagRectTransform;
            var p = isPlayerSelf ? 662 : -662;
            ins.anchoredPosition = new Vector2(-24.1f,p*percent);
        }

        /// <summary>
        /// Empties both bars and sets both tags to 0 at the bar origin.
        /// </summary>
        private void ResetPrestige()
        {
            m_SelfPrestigeImage.fillAmount = 0;
            m_NPCPrestigeImage.fillAmount = 0;
            SetPrestigeTag(0,0f,true);
            SetPrestigeTag(0,0f,false);
        }
        
        /// <summary>
        /// Starts the dice animation without awaiting; ThroughDiceAnim pauses and resumes the game
        /// itself.
        /// </summary>
        private void OnThroughDice(object sender, EventArgs args)
        {
            //扔骰子
            Debug.Log("掷骰子监听");
            curPlayer = (InGamePlayer)sender;
            _= ThroughDiceAnim(curPlayer);
        }

        /// <summary>
        /// async void. After the re-throw animation, the player's dice lose their choice handlers
        /// and the hand returns to play mode. Passing true keeps touziList from being cleared or
        /// refilled during the animation.
        /// </summary>
        private async void OnReThrough(object sender, EventArgs args)
        {
            curPlayer = (InGamePlayer)sender;
            await ThroughDiceAnim(curPlayer,true);
            if (curPlayer.IsPlayerSelf)
            {
                SetReThrough(false);
                RefreshAllMyHandCardsPlayMode();
            }
            DebugHandler($"重投完成");
        }

        /// <summary>
        /// Pauses the game and hides every dice set on the side. It then picks one set by child
        /// index from IFixedRandom and keeps it hidden while its slots are arranged. Each active
        /// slot's die is turned to show the next thrown value in order. On the player's first
        /// throw, each die's click button is stripped and collected in touziList. After 5 s the
        /// game resumes and ThroughAnimEnd is raised.
        /// </summary>
        private async UniTask ThroughDiceAnim(InGamePlayer player,bool isRethough = false)
        {
            PauseGame();
            var r = player.IsPlayerSelf ? m_SelfTouzi3DRootRectTransform : m_NPCTouzi3DRootRectTransform;
            r.ActiveChilds(false);
            if (player.IsPlayerSelf && !isRethough)
            {
                touziList.Clear();
            }
            var rIndex = r.GetChild(App.Make<IFixedRandom>().Range(0, 2, true));
            rIndex.gameObject.SetActive(false);
            // Only dice with a set state count. Their order in ThroughDices.Values decides which
            // slot shows which number.
            var throwIns = player.ThroughDices.Values.ToList().FindAll(o => o.DiceState != EnumDiceState.NotSet);
            // Slots are laid out for the dice thrown, at most 3 (3 with a hero), one per slot of
            // the set.
            if (throwIns.Count <= 3)
            {
                // randomTemp holds one on/off flag per slot. idx advances only on active slots, so
                // throwIns must have at least as many entries as there are active flags.
                var randomTemp = CustomHelper.GetRandomBox(3, throwIns.Count);
                int idx = 0;
                for (int i = 0; i < 3; i++)
                {
                    var act = randomTemp[i];
                    var t =rIndex.Find($"骰子0{(i  +1)}_FX"); 
                    t.gameObject.SetActive(act);
                    if (act)
                    {
                        var m = t.Find("骰子_FX/touzi");
                        // A DiceNumber of 1 to 6 selects face 0 to 5 in this slot's rotation
                        // table, and slot i uses table i.
                        m.localRotation = Quaternion.Euler(GetDiceRotation(i, (int)throwIns[idx].DiceNumber- 1));
                        if (player.IsPlayerSelf && !isRethough)
                        {
                            var btn = m.parent.Find("click").GetComponent<Button>();
                            btn.onClick.RemoveAllListeners();
                            touziList.Add(btn);
                            Debug.Log($"{t.gameObject.name}");
                        }
                        idx++;
                    }
                }
            }
            rIndex.gameObject.SetActive(true);//防止没洗好就显示了
            await UniTask.Delay(5000);
            ContinueGame();
            CardGameEvent.RaiseEvent(CardGameEvent.ThroughAnimEnd,null);
        }

        /// <summary>
        /// diceIdx picks the left, middle or right table and numIdx picks the face. For example,
        /// slot 1 showing 3 gives MidTouziFace[2], which is (0,0,0). Values outside 0 to 2 or 0 to
        /// 5 throw.
        /// </summary>
        private Vector3 GetDiceRotation(int diceIdx,int numIdx)
        {
            var tar = new List<List<Vector3>>()
            {
                LeftTouziFace,
                MidTouziFace,
                RightTouziFace
            };
            return tar[diceIdx][numIdx];
        }

        /// <summary>
        /// Always clears the current choice and disables the dice button first. With show true,
        /// each collected die button gets a toggle. A click flips its Flash child and adds or
        /// removes that die's position in touziList from chooseTouziIndex. The dice button is
        /// enabled while at least one die is chosen. With show false, the buttons lose their
        /// listeners and touziList is emptied.
        /// </summary>
        private void SetReThrough(bool show)
        {
            SetShaiziBtn(false);
            m_ReThrowHighlightImage.gameObject.SetActive(show);
            chooseTouziIndex.Clear();
            if (show)
            {
                for (int i = 0; i < touziList.Count; i++)
                {
                    // Copy of i for the closure. Capturing the loop variable would give every
                    // button the value i has after the loop ends.
                    int idx = i;
                    var item = touziList[i];
                    var chooseGobj = item.transform.parent.Find("Flash").gameObject;
                    if (show)
                    {
                        chooseGobj.gameObject.SetActive(false);
                        item.onClick.RemoveAllListeners();
                        item.onClick.AddListener(() =>
                        {
                            var flag = chooseGobj.activeSelf;
                            chooseGobj.gameObject.SetActive(!flag);
                            if (!flag)
                            {
                                chooseTouziIndex.Add(idx);
                            }
                            else
                            {
                                chooseTouziIndex.Remove(idx);    
                            }
                            SetShaiziBtn(chooseTouziIndex.Count > 0);
                        });
                    }
                    else
                    {
                        chooseGobj.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                touziList.ForEach(o=>o.onClick.RemoveAllListeners());
                touziList.Clear();
            }
        }

        /// <summary>
        /// The highlight, the label and interactability follow the same flag. Listeners are
        /// replaced only when enabling, so repeated enables do not stack OnReThroughClick.
        /// </summary>
        private void SetShaiziBtn(bool b)
        {
            m_ReThrowHighlightImage.gameObject.SetActive(b);
            m_ShaiziButton.interactable= b;
            m_ShaiziButton.transform.Find("Label").gameObject.SetActive(b);
            if (b)
            {
                m_ShaiziButton.onClick.RemoveAllListeners();
                m_ShaiziButton.onClick.AddListener(OnReThroughClick);
            }
        }

        /// <summary>
        /// Sends the chosen positions with ReThroughDice and pauses the game. ThroughDiceAnim calls
        /// ContinueGame when the re-throw animation finishes.
        /// </summary>
        private void OnReThroughClick()
        {
            if (chooseTouziIndex.Count > 0)
            {
                DebugHandler($"重投点击");
                CardGameEvent.RaiseEvent(CardGameEvent.ReThroughDice,null, chooseTouziIndex);
                PauseGame();
            }
        }
        
        /// <summary>
        /// Redraws the controls for a new period. In the player's harvest, the choice dialog opens
        /// with its own 15 s count; every other period, for either side, runs the name-title
        /// countdown. The round-end button is live on the player's turns. All hand cards are
        /// disabled first and then set to play mode in the player's PlayCard period or drop mode in
        /// the player's Drop period.
        /// </summary>
        private void RefreshGamePeriod(InGamePlayer player ,CardGameProcedure.EnumGamePeriod enumGamePeriod )
        {
            DebugHandler($"GamePeriod=>{enumGamePeriod}");
            var isSelf = player.IsPlayerSelf;
            var isHarvestStage = enumGamePeriod == CardGameProcedure.EnumGamePeriod.StartHarvest;
            var isThrowStage = enumGamePeriod == CardGameProcedure.EnumGamePeriod.PlayCard;
            var isJudgeStage = enumGamePeriod == CardGameProcedure.EnumGamePeriod.PendingDecision;
            var isDropStage = enumGamePeriod == CardGameProcedure.EnumGamePeriod.Drop;
            if (isHarvestStage && isSelf)
            {
               _ = OpenHarvest(player);
            }
            else
            {
                _ = MidCountDown(player, CardGame.GetCountDownTime(), enumGamePeriod);
            }
            SetRoundEnd(isSelf);
            if (isJudgeStage)
            {
               // OpenAnswer returns at once for the player's own period, so the prompt only
               // appears when the NPC's period is PendingDecision.
               _= OpenAnswer(player);
            }
            // Dice can be chosen for a re-throw only in the player's PlayCard period; any other
            // period clears the choice.
            SetReThrough(isThrowStage && isSelf);
            DisableAllMyHandCards();
            
            if (isSelf)
            {
                if (isThrowStage)
                {
                    RefreshAllMyHandCardsPlayMode();
                }

                if (isDropStage)
                {
                    RefreshAllMyHandCardsDropMode();
                }
            }
        }
        
        //统一的倒计时
        private CancellationTokenSource midCountDownSource;
        /// <summary>
        /// Cancels any running countdown and counts countTime seconds down in the acting side's
        /// name title. During PendingDecision it uses the other side's title instead. Starting at
        /// 10, it writes 9 after one second and 0 after ten, then restores both titles. A cancel
        /// makes Delay throw, so a replaced countdown skips its restore; the new countdown restores
        /// the titles at its start.
        /// </summary>
        private async UniTask  MidCountDown(InGamePlayer player ,int countTime,CardGameProcedure.EnumGamePeriod enumGamePeriod)
        {
            midCountDownSource?.SafeCancel();
            midCountDownSource = new CancellationTokenSource();
            var isSelf = player.IsPlayerSelf;
            if (enumGamePeriod == CardGameProcedure.EnumGamePeriod.PendingDecision)
            {
                isSelf = !isSelf;
            }
            var countTarget = (isSelf ? m_SelfNameTitleTextMeshProUGUI: m_NPCNameTitleTextMeshProUGUI);
            SetNameTitleBack();
            while (countTime > 0 && midCountDownSource.CheckRuning())
            {
                await UniTask.Delay(1000,cancellationToken:midCountDownSource.Token);
                countTime--;
                countTarget.text = $"<size=50><color=white><b>{GetGamePeriodDesc(enumGamePeriod)}{countTime}秒</b></color></size>";
            }
            SetNameTitleBack();
        }

        /// <summary>
        /// Both titles return to rank plus name; the NPC side's name comes from curLifePlayer.
        /// </summary>
        private void SetNameTitleBack()
        {
            m_SelfNameTitleTextMeshProUGUI.text =  GetTitleNameDesc(LifePlayer.SelfPlayer,false);
            m_NPCNameTitleTextMeshProUGUI.text =  GetTitleNameDesc(curLifePlayer,false);
        }

        /// <summary>
        /// SelectCard and PlayCard share one label. Any other period throws
        /// ArgumentOutOfRangeException inside the countdown loop.
        /// </summary>
        private string GetGamePeriodDesc(CardGameProcedure.EnumGamePeriod enumGamePeriod)
        {
            switch (enumGamePeriod)
            {
                case CardGameProcedure.EnumGamePeriod.StartHarvest:
                    return "收获阶段";
                case CardGameProcedure.EnumGamePeriod.SelectCard:
                case CardGameProcedure.EnumGamePeriod.PlayCard:
                    return "出牌阶段";
                case CardGameProcedure.EnumGamePeriod.PendingDecision:
                    return "应急响应";
                case CardGameProcedure.EnumGamePeriod.Settlement:
                    return "结算阶段";
                case CardGameProcedure.EnumGamePeriod.Drop:
                    return "弃牌阶段";
                default:
                    throw new ArgumentOutOfRangeException(nameof(enumGamePeriod), enumGamePeriod, null);
            }
        }

        /// <summary>
        /// Listeners are always removed first, so only an enabled button carries the click that
        /// raises PlayCardStageEnd.
        /// </summary>
        private void SetRoundEnd(bool b)
        {
            m_RoundEndButton.interactable = b;
            m_RoundEndButton.onClick.RemoveAllListeners();
            if (b)
            {
                m_RoundEndButton.onClick.AddListener(() =>
                {
                    DebugHandler($"回合结束点击");
                    CardGameEvent.RaiseEvent(CardGameEvent.PlayCardStageEnd,null);
                });
            }
        }

        /// <summary>
        /// Shows the two harvest options with hand, draw pile and coin counts for both sides and
        /// the bank. It binds each button to its choice and runs the 15 s label countdown. A click
        /// cancels the countdown, whose Delay then throws, so the lines after the await run only
        /// when the time runs out.
        /// </summary>
        private async UniTask OpenHarvest(InGamePlayer player)
        {
            DebugHandler("收获选择界面");
            m_HarvestLabelTextMeshProUGUI.text = "收获阶段：15秒\n<size=50>请在以下两项中选择一项</size>";
            m_HarvestRootImage.gameObject.SetActive(true);
            m_DrawCardDescTextMeshProUGUI.text = $"我当前手牌{player.HoldCards.Count}张\n我的抽牌堆剩余{player.DrawnCards.Count}张\n\n敌人当前手牌{CardGame.OppoPlayer.HoldCards.Count}张";
            m_GetCoinDescTextMeshProUGUI.text =$"我当前金币{player.Money.Value}枚\n敌人当前金币{CardGame.OppoPlayer.Money.Value}枚\n\n【银行】剩余金币{CardGame.LeftMoney.Value}枚";
            m_DrawCardButton.onClick.RemoveAllListeners();
            m_DrawCardButton.onClick.AddListener(()=> OnHarvestBtnClick(EnumHarvestChoice.DrawCard));
            m_GetCoinButton.onClick.RemoveAllListeners();
            m_GetCoinButton.onClick.AddListener(()=>OnHarvestBtnClick(EnumHarvestChoice.GetCoin));
            await CountDownHarvestText();
            m_GetCoinButton.onClick.RemoveAllListeners();
            m_GetCoinButton.onClick.RemoveAllListeners();
        }
        
        private CancellationTokenSource countDownChoseHarvestSource;
        /// <summary>
        /// Updates the label once a second from 14 down to 0. This method neither chooses nor
        /// closes anything; the dialog is closed on timeout by OnAutoChoseHarvestOutOfTime.
        /// </summary>
        private async UniTask CountDownHarvestText()
        {
            countDownChoseHarvestSource?.SafeCancel();
            countDownChoseHarvestSource = new CancellationTokenSource();
            int time = 15;
            while (time > 0)
            {
                await UniTask.Delay(1000,cancellationToken:countDownChoseHarvestSource.Token);
                time--;
                m_HarvestLabelTextMeshProUGUI.text = $"收获阶段：{time}秒\n<size=50>请在以下两项中选择一项</size>";
            }
        }

        /// <summary>
        /// Stops the countdown, sends the choice with ChoseHarvest and hides the dialog.
        /// </summary>
        private void OnHarvestBtnClick(EnumHarvestChoice choice)
        {
            countDownChoseHarvestSource?.SafeCancel();
            CardGameEvent.RaiseEvent(CardGameEvent.ChoseHarvest,null, choice);
            m_HarvestRootImage.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Hides the dialog only when the timeout belongs to the player.
        /// </summary>
        private void OnAutoChoseHarvestOutOfTime(object sender, EventArgs args)
        {
            if (!((InGamePlayer)sender).IsPlayerSelf) return;
            DebugHandler("自动关闭选择收获界面");
            m_HarvestRootImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shared by CountDownAnswerText and ChoseAnswerMethod; cancelling it is how a button click
        /// ends the 5 s wait.
        /// </summary>
        private CancellationTokenSource countDownAnswerSource;
        // The canvases lifted by CustomSetAreaHighLight. Their override is taken off when the prompt closes.
        private List<UnityEngine.Canvas> highLightCanvasList = new List<UnityEngine.Canvas>();
        /// <summary>
        /// Shows npcLastCard, which an NPC PlayCard event must already have set. It lifts above the
        /// overlay: the NPC icon, the player's coins, own hand cards in the Cancel state, and the
        /// player's filled equipment and hero slots. Then it binds both buttons. On timeout it
        /// hides the prompt and restores the lifted areas. After a click, ChoseAnswerMethod does
        /// this instead, because the cancelled Delay throws past the lines after the await.
        /// </summary>
        private async UniTask OpenAnswer(InGamePlayer player)
        {
            if (player.IsPlayerSelf) return;
            m_AnswerImage.gameObject.SetActive(true);
            CustomSetAreaHighLight(m_NPCIconRootRectTransform,true);
            CustomSetAreaHighLight(m_SelfCoinsRootRectTransform,true);
            var cardData = npcLastCard;
            // The icon is loaded through npcLastCard directly; cardData refers to the same object.
            npcLastCard.Icon.LoadSprite(m_AnswerIconImage,new Vector2(297.6f,415.6f)).Forget();
            m_AnswerDescTextMeshProUGUI.text = cardData.GetEffectDesc();
            var myedCards = myHandCardDatas.FindAll(o => o.CardData.CardState == EnumCardState.Cancel);
            foreach (var item in myedCards)
            {
                CustomSetAreaHighLight(item.Ins.transform,true);
            }

            // With the NPC as the current player, OppoPlayer is the player, which is why these
            // checks light the Self slots.
            var self = CardGame.OppoPlayer;
            if (self.BardeCardInfo != null)
            {
                CustomSetAreaHighLight(m_SelfBardeRectTransform, true);
            }
            if (self.WeaponCardInfo != null)
            {
                CustomSetAreaHighLight(m_SelfWeaponRectTransform, true);
            }
            if (self.HeroCardInfo != null)
            {
                CustomSetAreaHighLight(m_SelfIconRootRectTransform, true);
            }
            m_AnswerToThrowButton.gameObject.SetActive(true);
            m_AnswerToThrowButton.onClick.RemoveAllListeners();
            m_AnswerToThrowButton.onClick.AddListener(() =>
            {
                ChoseAnswerMethod(true);
            });
            m_SkipAnswerButton.onClick.RemoveAllListeners();
            m_SkipAnswerButton.onClick.AddListener(() =>
            {
                ChoseAnswerMethod(false);
            });
            await CountDownAnswerText();
            DebugHandler("超时选择跳过响应");
            m_AnswerImage.gameObject.SetActive(false);
            CancelAreaHighLight();
        }

        /// <summary>
        /// AnswerToThrow passes true and SkipAnswer passes false, and the value is sent unchanged
        /// with ChoseAnswer. The countdown is cancelled before the event, so OpenAnswer's timeout
        /// lines do not also run.
        /// </summary>
        private void ChoseAnswerMethod(bool skip)
        {
            countDownAnswerSource?.SafeCancel();
            CardGameEvent.RaiseEvent(CardGameEvent.ChoseAnswer,null, skip);
            m_AnswerImage.gameObject.SetActive(false);
            CancelAreaHighLight();
        }

        /// <summary>
        /// Writes the title at 5 seconds, then once a second down to 0.
        /// </summary>
        private async UniTask CountDownAnswerText()
        {
            m_AnswerCountTitleTextMeshProUGUI.text = "应急响应：5秒";
            countDownAnswerSource?.SafeCancel();
            countDownAnswerSource = new CancellationTokenSource();
            int time = 5;
            while (time > 0)
            {
                await UniTask.Delay(1000, cancellationToken: countDownAnswerSource.Token);
                time--;
                m_AnswerCountTitleTextMeshProUGUI.text = $"应急响应：{time}秒";
            }
        }

        //游戏靠这里推动
        private void PauseGame()
        {
            // Cancelling the loop's token stops AsyncUpdateGame at its next wait, which freezes
            // game time until ContinueGame.
            asyncUpdateGameSource.SafeCancel();
        }

        /// <summary>
        /// Starts a new loop only when none is running. A call while the loop runs only logs, so
        /// pause and continue calls are expected in pairs around each animation.
        /// </summary>
        private void ContinueGame()
        {
            if (!asyncUpdateGameSource.CheckRuning())
            {
                _ = AsyncUpdateGame();
            }
            else
            {
                DebugHandler("当前游戏时间正在每帧更新中，走到这儿代表之前没有事先暂停游戏，可能会有问题","游戏暂停继续");    
            }
        }
        private CancellationTokenSource asyncUpdateGameSource;
        /// <summary>
        /// Creates a fresh token and, on each FixedUpdate until that token is cancelled, advances
        /// the game by Time.deltaTime. Nothing runs while CardGame is null.
        /// </summary>
        private async UniTask AsyncUpdateGame()
        {
            if (CardGame != null)
            {
                asyncUpdateGameSource.SafeCancel();
                asyncUpdateGameSource = new CancellationTokenSource();
                while (asyncUpdateGameSource.CheckRuning())
                {
                    await UniTask.WaitForFixedUpdate(asyncUpdateGameSource.Token);
                    CardGame.UpdateGame(Time.deltaTime);
                }
            }
        }
        /// <summary>
        /// VS动画
        /// </summary>
        /// <returns></returns>
        private async UniTask VSAnim()
        {
            // The root image starts at alpha 2/255. The labels, name titles and brand start
            // positions are all set before anything animates.
            m_VSRootImage.SetColorAlpha(2 / (float)0xff);
            m_VSRootImage.gameObject.SetActive(true);
            m_VSTopLabelTextMeshProUGUI.text = "友谊赛";
            m_VSTopRectTransform.anchoredPosition = new Vector2(0.5f,170f);
            m_NPCVSLabelTextMeshProUGUI.text = GetTitleNameDesc(curLifePlayer,true);
            m_NPCNameTitleTextMeshProUGUI.text = GetTitleNameDesc(curLifePlayer,false);
            m_NPCBrandImage.rectTransform.anchoredPosition = new Vector2(1050,395f);
            m_SelfVSLabelTextMeshProUGUI.text = GetTitleNameDesc(LifePlayer.SelfPlayer,true);
            m_SelfNameTitleTextMeshProUGUI.text =  GetTitleNameDesc(LifePlayer.SelfPlayer,false);
            m_SelfBrandImage.rectTransform.anchoredPosition = new Vector2(-1050,-395f);
            m_SelfBrandImage.rectTransform.anchoredPosition = new Vector2(-1050,-395f);
            m_VSIconImage.rectTransform.localScale = new Vector3(2,2,1.5f);
            m_VSIconImage.gameObject.SetActive(true);
            // The icon first shrinks from 2x to normal size in 1 s. Then the brands slide in and
            // the top banner drops to y -30 together, and after a 1 s hold the whole root hides.
            await m_VSIconImage.rectTransform.DOScale(Vector3.one, 1f).SetEase(Ease.OutQuad);
            await UniTask.WhenAll(BrandAnim(m_NPCBrandImage,true), BrandAnim(m_SelfBrandImage,false),TopVSAnim());
            await UniTask.Delay(1000);
            m_VSRootImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// The NPC brand ends at (38, 395) and the player's at (-38, -395), each over 1 s with an
        /// out-circ ease.
        /// </summary>
        private async UniTask BrandAnim(Image brandRoot,bool isNPC)
        {
            var endPos = new Vector2(isNPC ? 38f: -38f, isNPC ? 395f: -395f);
            await brandRoot.rectTransform.DOAnchorPos(endPos, 1f).SetEase(Ease.OutCirc);
        }
        
        private async UniTask TopVSAnim()
        {
            m_VSTopLabelTextMeshProUGUI.text = "友谊赛";
            var endPos = new Vector2(0.5f ,-30f);
            await m_VSTopRectTransform.DOAnchorPos(endPos, 1f).SetEase(Ease.Linear);
        }

        /// <summary>
        /// An empty title shows nothing and returns at once. The title is bold at size 80, content
        /// goes on a new line when present, and the tip hides after delay seconds, 2 by default.
        /// </summary>
        private async UniTask ShowMidTip(string tipTitle, string tipContent,float delay = 2)
        {
            var c = "";
            if (string.IsNullOrEmpty(tipTitle)) return;
            c += $"<b><size=80>{tipTitle}</size></b>";
            if (!string.IsNullOrEmpty(tipContent))
            {
               c+= $"\n{tipContent}";
            }
            m_TipLabelTextMeshProUGUI.text = c;
            m_MidTipImage.gameObject.SetActive(true);
            await UniTask.Delay(TimeSpan.FromSeconds(delay));
            m_MidTipImage.gameObject.SetActive(false);
        } 
        
        /// <summary>
        /// Builds the first-move title from the current player, using the NPC's appellation name
        /// when the NPC goes first, and shows it with a fixed second line for the default two
        /// seconds.
        /// </summary>
        private async UniTask ShowGameStartMidTip()
        {
            var player = CardGame.CurrentPlayer;
            var title = $"由{(player.IsPlayerSelf ? "你":curLifePlayer.GetAppellationName())}先手";
            var content = $"先手玩家跳过第一个收获阶段";
            await ShowMidTip(title, content);
        }

        /// <summary>
        /// Shows a card's name, large icon and effect text, and pauses the game while open; the
        /// confirm button hides the window and resumes. Opened by long touches on own hand cards
        /// and face-up heap cards.
        /// </summary>
        private void OpenDetailWindow(InGameCardData cardData)
        {
            DebugHandler($"显示{cardData.CardConfig.Name}卡片详细信息");
            m_DetailImage.gameObject.SetActive(true);
            PauseGame();
            m_DetailTitleTextMeshProUGUI.text = cardData.CardConfig.Name;
            cardData.CardConfig.Icon.LoadSprite(m_CurDetailIconImage, new Vector2(372, 519.5f)).Forget();
            var desc = cardData.CardConfig.GetEffectDesc();
            m_CurDetailDescTextMeshProUGUI.text = desc;
            m_IKnowDetailButton.onClick.RemoveAllListeners();
            m_IKnowDetailButton.onClick.AddListener(() =>
            {
                m_DetailImage.gameObject.SetActive(false);
                ContinueGame();
            });
        }
         
        #region tools

        /// <summary>
        /// Returns the payload array of a CardGameEventArgs, or logs and returns null for any other
        /// type. Callers index the result immediately.
        /// </summary>
        private object[] ConvetEventArgs(EventArgs args)
        {
            if (args is CardGameEventArgs a)
            {
                return a.EventArgs;
            }
            DebugHandler("转化失败");
            return null;
        }

        
        /// <summary>
        /// Without a tag, the prefix names the side of the current player, or of its opponent
        /// during PendingDecision. Since this reads CardGame, untagged calls need a created game.
        /// </summary>
        private void DebugHandler(string str,string tag = "")
        {
             string fn;
             if (string.IsNullOrEmpty(tag))
             {
                 var target = CardGame.CurrentPlayer;
                 if (CardGame.GameRunningStateMachine != null && CardGame.GameRunningStateMachine.CurStateID ==
                     CardGameProcedure.EnumGamePeriod.PendingDecision)
                 {
                     target = CardGame.OppoPlayer;
                 }
                 var tmpStr = target.IsPlayerSelf ? "玩家" : "NPC";
                 fn = $"{tmpStr}";
             }
             else
             {
                 fn = tag;
             }
            Debug.Log($"【{fn}】 {str}");
        }
        
        /// <summary>
        /// One above the panel canvas, so a lifted area draws over the panel's own overlays.
        /// </summary>
        private int GetMinSortOrder()
        {
            return m_CardTablePanelCanvas.sortingOrder + 1;
        }

        /// <summary>
        /// Gives the target its own Canvas with override sorting and records it for
        /// CancelAreaHighLight. A nested canvas needs its own GraphicRaycaster to receive clicks,
        /// which is what needClick adds.
        /// </summary>
        private void CustomSetAreaHighLight(Transform target,bool needClick = true)
        {
            var target1 = target.gameObject.GetOrAddComponent<UnityEngine.Canvas>();
            target1.overrideSorting = true;
            target1.sortingOrder = GetMinSortOrder();
            highLightCanvasList.Add(target1);
            if (needClick)
            {
                target.gameObject.GetOrAddComponent<GraphicRaycaster>();
            }
        }

        /// <summary>
        /// Puts the areas that CustomSetAreaHighLight lifted back under the panel.
        /// </summary>
        private void CancelAreaHighLight()
        {
            // Only the override is turned off; the added Canvas and raycaster components stay on
            // the targets.
            highLightCanvasList.ForEach(o=>o.overrideSorting = false);
            highLightCanvasList.Clear();
        }

        /// <summary>
        /// Returns rank text plus name. With isTitle the rank is bold at size 120 and the name goes
        /// on the next line; otherwise a space joins them. The player uses FullName and others use
        /// their appellation name.
        /// </summary>
        private string GetTitleNameDesc(LifePlayer player,bool isTitle = false)
        {
            if (player.IsPlayerSelf)
            {
                return (isTitle ? "<b><size=120>" : "") + "宗师牌手" + (isTitle ? "</size></b>\n" : " ") + player.FullName;
            }
            return (isTitle ? "<b><size=120>" : "") + "17年总冠军" + (isTitle ? "</size></b>\n" : " ") + player.GetAppellationName();
        }

        #endregion

        #region data parma
        /// <summary>
        /// Overwritten from the sender by the event handlers, so it refers to the player of the
        /// most recent event. Code running after an await should read the player it was given
        /// instead.
        /// </summary>
        private InGamePlayer curPlayer;
        
        
        //我的
        [NonSerialized]
        private List<HandCardData> myHandCardDatas;
        //npc的
        [NonSerialized]
        private List<HandCardData> npcHandCardDatas;
        
        /// <summary>
        /// Local rotations for the left die, indexed by the shown number minus one; MidTouziFace
        /// and RightTouziFace do the same for the other two slots.
        /// </summary>
        [NonSerialized]
        public List<Vector3> LeftTouziFace = new List<Vector3>
        {
            new Vector3(0,-90,0),
            new Vector3(0,0,0),
            new Vector3(90,0,0),
            new Vector3(-90,0,0),
            new Vector3(180,0,0),
            new Vector3(0,90,0)
        };
        
        [NonSerialized]
        public List<Vector3> MidTouziFace =  new List<Vector3>
        {
            new Vector3(0,0,90),
            new Vector3(-90,0,0),
            new Vector3(0,0,0),
            new Vector3(180,0,0),
            new Vector3(90,0,0),
            new Vector3(0,0,-90)
        };
        
        
        [NonSerialized]
        public List<Vector3> RightTouziFace = new List<Vector3>
        {
            new Vector3(0,180,0),
            new Vector3(0,-90,0),
            new Vector3(90,-90,0),
            new Vector3(-90,-90,0),
            new Vector3(180,-90,0),
            new Vector3(0,0,0)
        };
        
        /// <summary>
        /// Local points in EffectFlyRoot space that FlyToHeroLoad turns into the hero-change
        /// effect's curve.
        /// </summary>
        [NonSerialized]
        private List<Vector3> heroPath = new List<Vector3>()
        {
            new Vector3(-681,140,0),
            new Vector3(-892,-42,0),
            new Vector3(-1036,-271,0),
            new Vector3(-1039,-582,0),
            new Vector3(-956,-928,0),
            new Vector3(-713,-1267,0),
            new Vector3(-479,-1139,0),
            new Vector3(-431,-817,0)
        };
        
        //骰子
        [NonSerialized]
        private List<Button> touziList = new List<Button>();
        /// <summary>
        /// Positions within touziList of the dice marked for re-throw; sent with ReThroughDice and
        /// cleared by SetReThrough.
        /// </summary>
        [NonSerialized]
        private List<int> chooseTouziIndex= new List<int>();

        private Sprite cardBackSprite;

        /// <summary>
        /// The NPC side's LifePlayer passed to OnOpen, used for its titles and appellation name.
        /// </summary>
        private LifePlayer curLifePlayer = null;

        /// <summary>
        /// Config of the NPC's last played card, shown by OpenAnswer.
        /// </summary>
        private CardData npcLastCard = null;
        #endregion

        /// <summary>
        /// 手牌实体UIHandler
        /// </summary>
        [Serializable]
        public class HandCardData
        {
            private InGamePlayer _player;
            private Button _insBtn;
            private HandCardMono _handCardMono;
            /// <summary>
            /// Runs after PlayMethod's one-second delay; the panel's callback raises PlayCard.
            /// </summary>
            private Action _playAction;
            private Action _dropAction;
            private RectTransform _effectPrefab;
            private RectTransform _effectFlyRoot;
            /// <summary>
            /// Present only while the card is disabled; SetEnable removes the component and nulls
            /// this field.
            /// </summary>
            private LongTouchUtil _longTouchUtil;
            public InGameCardData CardData { get; private set; }
            public GameObject Ins { get; private set; }
            
            /// <summary>
            /// Full form for the player's own cards. It adds or reuses a Button and a HandCardMono,
            /// gives the mono the panel rect, layout group and hand root, and ends disabled, with
            /// only the detail long touch active.
            /// </summary>
            public HandCardData(InGamePlayer player,InGameCardData cardData,GameObject ins,Action  playAction, RectTransform panelRect, 
                HorizontalLayoutGroup group,RectTransform cardsRoot,RectTransform effectPrefabPrefab,RectTransform effectFlyRoot)
            {
                _player = player;
                CardData = cardData;
                Ins = ins;
                _playAction = playAction;
                _insBtn = Ins.GetOrAddComponent<Button>();
                _handCardMono = Ins.GetOrAddComponent<HandCardMono>();
                _handCardMono.Init(panelRect,group, cardsRoot);
                _effectPrefab = effectPrefabPrefab;
                _effectFlyRoot = effectFlyRoot;
                SetDisable();
            }

            /// <summary>
            /// Data-only form for NPC cards. Its button and mono stay null, so the mode methods are
            /// not called on it.
            /// </summary>
            public HandCardData(InGamePlayer player,InGameCardData _cardData,GameObject _ins)
            {
                _player = player;
                CardData = _cardData;
                Ins = _ins;
            }

            /// <summary>
            /// Cards in the Disable state keep their current mode. Any other card gets a slide-out
            /// that plays it through PlayMethod.
            /// </summary>
            public void SetPlay()
            {
                if (CardData.CardState == EnumCardState.Disable)
                {
                    return;
                }
                SetEnable(() =>
                {
                    PlayMethod().Forget();
                });
            }

            /// <summary>
            /// A slide-out raises DropCard for this card. The panel's OnDropCard listens to the
            /// same event and removes the card into the heap.
            /// </summary>
            public void SetDrop()
            {
                //丢弃模式
                SetEnable(() =>
                {
                    CardGameEvent.RaiseEvent(CardGameEvent.DropCard,_player, CardData);
                });
            }

            /// <summary>
            /// Stops any drag, turns HandCardMono off, and leaves the Button enabled but not
            /// interactable. It then adds or reuses a LongTouchUtil whose long press raises
            /// CardGameShowDetail with this card. The constructor calls this, so every own card
            /// starts in this state.
            /// </summary>
            public void SetDisable()
            {
                //保险起见
                _handCardMono.Quit();
                _handCardMono.enabled = false;
                _insBtn.enabled = true;
                _insBtn.interactable = false;//应该只会给我自己。所以在这个函数里获取
                _longTouchUtil = _handCardMono.gameObject.GetOrAddComponent<LongTouchUtil>();
                _longTouchUtil.enabled = true;
                _longTouchUtil.Init(()=> "CardGameShowDetail".LifeEventDispatcherRaiseEvent(CardData), EnumLongTouchFillPos.Bottom, EnumLongTouchFill.Radial);
            }

            /// <summary>
            /// Removes the long-touch component and forgets it, re-enables HandCardMono with cb as
            /// its slide-out action, and turns the Button component off, so the card is dragged
            /// rather than clicked.
            /// </summary>
            private void SetEnable(Action cb)
            {
                //保险起见
                if (_longTouchUtil != null)
                {
                    _longTouchUtil.Disable();
                    _longTouchUtil.gameObject.RemoveComponent<LongTouchUtil>();
                    _longTouchUtil = null;
                }
                _handCardMono.Quit();
                _handCardMono.enabled = true;
                _handCardMono.SetSlideOutAction(cb);
                _insBtn.enabled = false;
            }
            
            /// <summary>
            /// Spawns the fly effect under EffectFlyRoot and names it CardEffect_ plus the card
            /// name, which DeleteHandCard and the equip and hero handlers use to find it. It
            /// textures the effect with the icon and places it over the hand card by converting
            /// through screen space into the fly root's local space.
            /// </summary>
            private async UniTask PlayMethod()
            {
                var cardIns = Instantiate(_effectPrefab, _effectFlyRoot);
                cardIns.gameObject.name = $"CardEffect_{CardData.CardConfig.Name}";
                var renderer = cardIns.transform.Find("Card/card").GetComponent<Renderer>();
                CardData.CardConfig.Icon.ConvertTex(tex=> renderer.material.SetTexture("Texture2D_581D6A11", tex)).Forget();
                var cardpos = RectTransformUtility.WorldToScreenPoint(
                    Camera.main,
                    _handCardMono.transform.position
                );
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    _effectFlyRoot,
                    cardpos,
                    Camera.main,
                    out Vector2 localPos
                );
                cardIns.GetComponent<RectTransform>().anchoredPosition = localPos;
                // Hidden, not destroyed; DeleteHandCard destroys the instance when the game
                // removes the card.
                _handCardMono.gameObject.SetActive(false);
                await UniTask.Delay(1000); // 还是前边的动画播放完再说
                _playAction?.Invoke();
            }
        }
        
        
    }
}
