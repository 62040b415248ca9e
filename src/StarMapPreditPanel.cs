/*
 * Shows the star map screen: four talent slots (StarBody, GodlySpeech, MidasTouch, LifeSavior),
 * the active talent-suit bonus, and the description texts for both. OnInit wires the buttons and
 * caches the TalentCenter and icon atlas. OnOpen subscribes to the RefreshTalentsLoad UI message
 * and then redraws, so any later talent change redraws the panel too. Each redraw clears the icons
 * and description texts, runs SetTalent for each slot, refreshes the suit block, and then decides
 * whether to show the empty-state hint. The three non-StarBody slots append to one shared
 * prediction text, and the loaded StarBody's adjust table shifts the levels those slots show.
 */
using System;
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using LifeDatabase = SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCustomTip;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeTalent;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using Random = UnityEngine.Random;
using Ease = DG.Tweening.Ease;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "StarMapPreditPanel")]
    public class StarMapPreditPanel : UIFormBase
    {
        /// <summary>
        /// Sprite atlas fetched once in InitResourceCache; SetTalent reads the level up/down arrow
        /// sprites from it.
        /// </summary>
        private UnityEngine.U2D.SpriteAtlas _IconAtlas;
        /// <summary>
        /// Resolved once in InitResourceCache; every refresh asks it whether a slot passes its
        /// check, what is loaded and at what level.
        /// </summary>
        private TalentCenter _talentCenter;
        
        [SerializeField] private Button m_TipButton;
        [SerializeField] private Image m_ConstellationBgImage;
        
        /// <summary>
        /// Each slot has an icon (a talent is loaded), an add image (the check passes but nothing
        /// is loaded) and a none image (the check fails); SetTalent shows one of these per slot.
        /// </summary>
        [SerializeField] private Button m_StarChooseButton;
        [SerializeField] private Image m_StarIconImage;
        [SerializeField] private Image m_StarAddImage;
        [SerializeField] private Image m_StarNoneImage;
        
        /// <summary>
        /// The three non-StarBody slots also have an info background with name and level texts,
        /// plus an arrow image shown when StarBody shifts the level.
        /// </summary>
        [SerializeField] private Button m_PowerChooseButton;
        [SerializeField] private Image m_PowerIconImage;
        [SerializeField] private RectTransform m_PowerInfoBgRectTransform;
        [SerializeField] private TextMeshProUGUI m_PowerNameTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PowerLvTextMeshProUGUI;
        [SerializeField] private Image m_PowerLvEffectImage;
        [SerializeField] private Image m_PowerChooseAddImage;
        [SerializeField] private Image m_PowerChooseNoneImage;

        [SerializeField] private Button m_WealthChooseButton;
        [SerializeField] private Image m_WealthIconImage;
        [SerializeField] private RectTransform m_WealthInfoBgRectTransform;
        [SerializeField] private TextMeshProUGUI m_WealthNameTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_WealthLvTextMeshProUGUI;
        [SerializeField] private Image m_WealthLvEffectImage;
        [SerializeField] private Image m_WealthChooseAddImage;
        [SerializeField] private Image m_WealthChooseNoneImage;

        [SerializeField] private Button m_LifeChooseButton;
        [SerializeField] private Image m_LifeIconImage;
        [SerializeField] private RectTransform m_LifeInfoBgRectTransform;
        [SerializeField] private TextMeshProUGUI m_LifeNameTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_LifeLvTextMeshProUGUI;
        [SerializeField] private Image m_LifeLvEffectImage;
        [SerializeField] private Image m_LifeChooseAddImage;
        [SerializeField] private Image m_LifeChooseNoneImage;

        [SerializeField] private Button m_GetTalentButton;

        /// <summary>
        /// Suit block, shown only while at least one talent suit is active; see RefreshTalentSuit.
        /// </summary>
        [SerializeField] private RectTransform m_ActivateRootRectTransform;
        [SerializeField] private TextMeshProUGUI m_ActivateDescTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_StarbodyDescTextMeshProUGUI;
        /// <summary>
        /// Shared by the three non-StarBody slots, each of which appends its own line.
        /// </summary>
        [SerializeField] private TextMeshProUGUI m_PreditDescTextMeshProUGUI;
        [SerializeField] private Image m_NoneDescImage;
        [SerializeField] private TextMeshProUGUI m_NoneTipTextMeshProUGUI;

        [SerializeField] private Button m_StartNewLifeButton;
        [SerializeField] private Button m_ReturnButton;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitBtns();
            InitResourceCache();
        }

        /// <summary>
        /// Registers the receiver before the first redraw, so a RefreshTalentsLoad message sent
        /// while the panel is open also triggers RefreshLoadedTalents.
        /// </summary>
        public override void OnOpen(object userData)
        {
           RegistryUIMessage();
           RefreshUI();
           base.OnOpen(userData);
           
        }

        /// <summary>
        /// Removes the same handler that OnOpen registered, so reopening the panel never stacks a
        /// second receiver.
        /// </summary>
        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            RemoveUIMessage();
        }

        #region 阶段划分

        /// <summary>
        /// Runs once from OnInit, so each button gets its listener a single time. The slot buttons
        /// are not wired here because SetTalent rebinds them on every refresh.
        /// </summary>
        private void InitBtns()
        {
            m_ReturnButton.AddReturnListenerWithAudio(() => { CoreHotFix.UI.Close(this); });
            m_TipButton.AddBtnListenerWithAudio(OnTipClick, EnumSfxAudio.AudioDefaultButtonClick);
            m_GetTalentButton.AddOpenPanelButtonListener(() => { CoreHotFix.UI.Open<TalentPanel>(OpenMode.TopSwitch); });

            m_StartNewLifeButton.AddBtnListenerWithAudio(() =>
            {
                LifePlayer.SelfPlayer.ContinueOrNewLife();
            });
        }

        private void InitResourceCache()
        {
            // Resolves TalentCenter from the CatLib container once and reuses it for the panel's
            // lifetime.
            _talentCenter = App.Make<TalentCenter>();
            _IconAtlas = LifeDatabase.DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("IconAtlas");
        }


        private void RegistryUIMessage()
        {
            RegisterUIMessageReceiver(Constant.UIMsg.RefreshTalentsLoad, OnTalentsLoad);
        }

        private void RemoveUIMessage()
        {
            RemoveUIMessageReceiver(Constant.UIMsg.RefreshTalentsLoad, OnTalentsLoad);
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// The message payload is ignored; any talent change redraws the whole slot area from
        /// TalentCenter.
        /// </summary>
        private void OnTalentsLoad(object data)
        {
            RefreshLoadedTalents();
        }

        #endregion


        #region UI更新

        private void RefreshUI()
        {
            RefreshLoadedTalents();
        }

        /// <summary>
        /// 刷新已装载天赋区域
        /// </summary>
        private void RefreshLoadedTalents()
        {
            // Hides all four icons first; SetTalent turns each one back on only when its slot
            // passes the check and has a loaded talent.
            m_StarIconImage.gameObject.SetActive(false);
            m_PowerIconImage.gameObject.SetActive(false);
            m_WealthIconImage.gameObject.SetActive(false);
            m_LifeIconImage.gameObject.SetActive(false);
            
            // Both texts must be empty before the SetTalent calls, because the prediction text is
            // built with += and would otherwise keep lines from the previous refresh.
            m_StarbodyDescTextMeshProUGUI.text = "";
            m_PreditDescTextMeshProUGUI.text = "";
            
            // Maps each slot type to its loaded TalentData; a missing key means the slot is empty.
            var loadedTalentsDic = _talentCenter.GetLoadedTalents(false);

            // StarBody passes no info background, name, level or arrow image, so it shows only an
            // icon and its own description text.
            SetTalent(loadedTalentsDic, EnumTalent.StarBody,
                m_StarIconImage, m_StarChooseButton, null, null,
                null, m_StarbodyDescTextMeshProUGUI, null, m_StarAddImage, m_StarNoneImage);
            
            SetTalent(loadedTalentsDic, EnumTalent.GodlySpeech,
                m_PowerIconImage,m_PowerChooseButton,m_PowerInfoBgRectTransform,m_PowerNameTextMeshProUGUI,m_PowerLvTextMeshProUGUI,
                m_PreditDescTextMeshProUGUI,m_PowerLvEffectImage,m_PowerChooseAddImage,m_PowerChooseNoneImage);
            
            SetTalent(loadedTalentsDic, EnumTalent.MidasTouch,
                m_WealthIconImage,m_WealthChooseButton,m_WealthInfoBgRectTransform,m_WealthNameTextMeshProUGUI,m_WealthLvTextMeshProUGUI,
                m_PreditDescTextMeshProUGUI,m_WealthLvEffectImage,m_WealthChooseAddImage,m_WealthChooseNoneImage);
            
            SetTalent(loadedTalentsDic, EnumTalent.LifeSavior,
                m_LifeIconImage,m_LifeChooseButton,m_LifeInfoBgRectTransform,m_LifeNameTextMeshProUGUI,m_LifeLvTextMeshProUGUI,
                m_PreditDescTextMeshProUGUI,m_LifeLvEffectImage,m_LifeChooseAddImage,m_LifeChooseNoneImage);

            // Runs after the slot calls but only toggles the suit block; it does not affect the
            // empty-state check below.
            RefreshTalentSuit();
            
            // Relies on SetTalent having set the StarBodyRoot and PreditRoot parents visible only
            // when their texts are non-empty. The hint appears only when both are hidden.
            m_NoneDescImage.gameObject.SetActive(
                !m_StarbodyDescTextMeshProUGUI.transform.parent.gameObject.activeSelf &&
                !m_PreditDescTextMeshProUGUI.transform.parent.gameObject.activeSelf);

            if (m_NoneDescImage.gameObject.activeSelf)
            {
                // An add image means a slot passed its check but has nothing loaded, so the hint
                // asks the player to equip a talent. Otherwise no slot is usable and the hint says
                // no talent is owned yet.
                if (m_StarAddImage.gameObject.activeSelf||
                    m_PowerChooseAddImage.gameObject.activeSelf||
                    m_WealthChooseAddImage.gameObject.activeSelf||
                    m_LifeChooseAddImage.gameObject.activeSelf)
                {
                    m_NoneTipTextMeshProUGUI.text = "尚未装备天赋，请选择装备";
                }
                else
                {
                    m_NoneTipTextMeshProUGUI.text = "尚未拥有天赋";
                }
            }
        }

        /// <summary>
        /// Draws one slot in three steps. It resets visibility from TalentCenter.TalentCheck; if
        /// the check passes it fills the slot from loadedTalentsDic; then it rebinds the slot
        /// button. The optional parts are null-guarded so StarBody can omit them. Non-StarBody
        /// slots append to effectDesc and StarBody replaces it.
        /// </summary>
        private void SetTalent(Dictionary<EnumTalent,TalentData> loadedTalentsDic, EnumTalent talentType,
            Image image, Button btn, RectTransform infoBg = null,TextMeshProUGUI nameText = null, TextMeshProUGUI lvText = null, TextMeshProUGUI effectDesc = null,
            Image effcetLvImg = null, Image addImg = null,Image noneImg = null)
        {
            var check = _talentCenter.TalentCheck(talentType);
            image.gameObject.SetActive(check);
            infoBg?.gameObject.SetActive(check);
            // Evaluated before this slot writes any text. For the shared prediction text it
            // reflects what earlier slots appended; if the check fails below, this stays the final
            // visibility.
            effectDesc?.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(effectDesc.text));
            // Disabling the Button component blocks clicks on slots that fail the check; their old
            // listeners stay attached but cannot fire.
            btn.enabled = check;
            noneImg?.gameObject.SetActive(!check);
            // The add image is always reset here; only the empty-but-allowed branch below turns it
            // back on.
            addImg?.gameObject.SetActive(false);
            
            if (effcetLvImg!=null)
            {
                effcetLvImg.gameObject.SetActive(false);
            }
            
            if (!check)
            {
                return;
            }
            
            var normal = loadedTalentsDic.ContainsKey(talentType);
            // A slot that passes the check but has no loaded talent keeps its icon and info
            // background hidden.
            image.gameObject.SetActive(normal);
            infoBg?.gameObject.SetActive(normal);

            if (loadedTalentsDic.TryGetValue(talentType, out var talentData))
            {
                var baseTalentConfig = talentData.GetBaseTalentConfig();
                // Loads the icon asynchronously and does not await it, so the sprite may appear
                // after this method returns.
                CustomHelper.LoadSprite(baseTalentConfig.Icon, image, new Vector2(171.9f,171.9f)).Forget();

                if (nameText!=null)
                {
                    nameText.text = baseTalentConfig.Name;
                }

                var lvFinal = _talentCenter.GetTalentLv(talentData.TalentGuid);
                
                if (lvText!=null)
                {
                    Color lvColor;
                    // Resets the level color on every refresh so the green or red from an earlier
                    // adjustment does not carry over.
                    ColorUtility.TryParseHtmlString("#EEE4C9", out lvColor);
                    lvText.color = lvColor;
                    
                    // Only a non-StarBody slot is adjusted, and only while a StarBody talent is
                    // loaded. lvFinal is changed only in this block, so a slot without a level
                    // text keeps its unadjusted level in the description too.
                    if (talentType != EnumTalent.StarBody && loadedTalentsDic.TryGetValue(EnumTalent.StarBody, out var starBodyData))
                    {
                        var lvNormal = lvFinal;
                        var bigTalentConfig = starBodyData.GeTalentConfig<BigTalentConfig>();
                        var smallTalentConfig = talentData.GeTalentConfig<SmallTalentConfig>();
                        // EffectLv is 1-based: EffectLv 2 reads Effects[1]. Every adjust entry
                        // whose key equals this slot's SmallTalentType is added, so two matching
                        // entries of +1 and -2 give a net -1.
                        foreach (var adJust in bigTalentConfig.Effects[starBodyData.EffectLv-1].AdJust)
                        {
                            if (smallTalentConfig.SmallTalentType == adJust.Key)
                            {
                                lvFinal += adJust.Value;
                            }
                        }

                        if (effcetLvImg!=null)
                        {
                            // Example: base level 3 with a net +1 becomes 4, shows the "Up" arrow
                            // and turns the text green. A net -1 gives 2, "Down" and red. A net 0
                            // hides the arrow.
                            effcetLvImg.gameObject.SetActive(lvNormal != lvFinal);
                            if (lvNormal!=lvFinal)
                            {
                                effcetLvImg.sprite = _IconAtlas.GetSprite("Img_Prophecy_" + (lvNormal < lvFinal ? "Up" : "Down"));
                                lvText.color = lvNormal < lvFinal ? Color.green : Color.red;
                            }
                        }
                    }

                    lvText.text = $"{lvFinal}";
                }
                
                // StarBody owns its text, so it replaces it. The other slots share one text, so
                // each appends its description for the adjusted level plus a newline.
                if (talentType == EnumTalent.StarBody)
                {
                    effectDesc.text = talentData.GetCurLvDesc();
                }
                else
                {
                    effectDesc.text += talentData.GetSmallLvDesc(lvFinal) + "\n";
                }
            }
            else
            {
                // Check passed but nothing is loaded, so the slot invites the player to equip a
                // talent.
                addImg?.gameObject.SetActive(true);
            }

            // Recomputed after this slot's text was written, so the section shows as soon as any
            // slot has contributed text.
            var visible = !string.IsNullOrEmpty(effectDesc.text);
            effectDesc?.transform.parent.gameObject.SetActive(visible);
            effectDesc?.gameObject.SetActive(visible);
            
            // Clearing first keeps repeated refreshes from stacking handlers. The lambda captures
            // talentData, which holds the default value when the slot is empty, so the chooser
            // opens for either equipping or replacing.
            btn.onClick.RemoveAllListeners();
            btn.AddBtnListenerWithAudio(() =>
                    CustomTipFactory.Show<LifeChooseTalent>(new ChooseTalentMsg(talentType,loadedTalentsDic,talentData)), 
                EnumSfxAudio.AudioDefaultButtonClick);
        }

        /// <summary>
        /// Shows the suit block and constellation background only when ChenckActivateTalentSuit
        /// reports at least one active suit.
        /// </summary>
        private void RefreshTalentSuit()
        {
            var suitCondition = LifeDatabase.DatabaseSet.GetDatabase<TalentDatabase>().ChenckActivateTalentSuit(false);
            var acitvate = suitCondition.Count > 0;
            
            m_ActivateRootRectTransform.gameObject.SetActive(acitvate);
            m_ConstellationBgImage.gameObject.SetActive(acitvate);

            if (acitvate)
            {
                var desc = "";
                foreach (var VARIABLE in suitCondition)
                {
                    // Each entry's Value is a 1-based suit level: a value of 1 picks
                    // SuitEffects[0]. One line is added per active suit.
                    desc += VARIABLE.Key.SuitEffects[VARIABLE.Value - 1].Desc + "\n";
                }

                m_ActivateDescTextMeshProUGUI.text = desc;
                
                // Only the first active suit's icon is used as the background, loaded
                // asynchronously at 885x448.
                CustomHelper.LoadSprite(suitCondition.GetKeyValueByIndex(0).Key.Icon,m_ConstellationBgImage,new Vector2(885f,448f)).Forget();
            }
        }

        #endregion
        
        private void OnTipClick()
        {
            
        }

        /// <summary>
        /// Binds every field by its hierarchy path under the panel, so these paths must match the
        /// prefab. If a child is missing, Transform.Find returns null and the GetComponent call
        /// throws. StarbodyDesc and PreditDesc must stay direct children of StarBodyRoot and
        /// PreditRoot, because the refresh code toggles their parents.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_TipButton = Transform.Find("Title/Tip").GetComponent<Button>();
            m_ConstellationBgImage = Transform.Find("MapRoot/ConstellationBg").GetComponent<Image>();
            m_StarChooseButton = Transform.Find("MapRoot/StarChoose").GetComponent<Button>();
            m_StarIconImage = Transform.Find("MapRoot/StarChoose/StarIcon").GetComponent<Image>();
            m_StarAddImage = Transform.Find("MapRoot/StarChoose/StarAdd").GetComponent<Image>();
            m_StarNoneImage = Transform.Find("MapRoot/StarChoose/StarNone").GetComponent<Image>();
            m_PowerChooseButton = Transform.Find("MapRoot/PowerChoose").GetComponent<Button>();
            m_PowerIconImage = Transform.Find("MapRoot/PowerChoose/PowerIcon").GetComponent<Image>();
            m_PowerInfoBgRectTransform = Transform.Find("MapRoot/PowerChoose/PowerInfoBg").GetComponent<RectTransform>();
            m_PowerNameTextMeshProUGUI = Transform.Find("MapRoot/PowerChoose/PowerInfoBg/PowerName").GetComponent<TextMeshProUGUI>();
            m_PowerLvTextMeshProUGUI = Transform.Find("MapRoot/PowerChoose/PowerInfoBg/PowerLv").GetComponent<TextMeshProUGUI>();
            m_PowerLvEffectImage = Transform.Find("MapRoot/PowerChoose/PowerLvEffect").GetComponent<Image>();
            m_PowerChooseAddImage = Transform.Find("MapRoot/PowerChoose/PowerChooseAdd").GetComponent<Image>();
            m_PowerChooseNoneImage = Transform.Find("MapRoot/PowerChoose/PowerChooseNone").GetComponent<Image>();
            m_WealthChooseButton = Transform.Find("MapRoot/WealthChoose").GetComponent<Button>();
            m_WealthIconImage = Transform.Find("MapRoot/WealthChoose/WealthIcon").GetComponent<Image>();
            m_WealthInfoBgRectTransform = Transform.Find("MapRoot/WealthChoose/WealthInfoBg").GetComponent<RectTransform>();
            m_WealthNameTextMeshProUGUI = Transform.Find("MapRoot/WealthChoose/WealthInfoBg/WealthName").GetComponent<TextMeshProUGUI>();
            m_WealthLvTextMeshProUGUI = Transform.Find("MapRoot/WealthChoose/WealthInfoBg/WealthLv").GetComponent<TextMeshProUGUI>();
            m_WealthLvEffectImage = Transform.Find("MapRoot/WealthChoose/WealthLvEffect").GetComponent<Image>();
            m_WealthChooseAddImage = Transform.Find("MapRoot/WealthChoose/WealthChooseAdd").GetComponent<Image>();
            m_WealthChooseNoneImage = Transform.Find("MapRoot/WealthChoose/WealthChooseNone").GetComponent<Image>();
            m_LifeChooseButton = Transform.Find("MapRoot/LifeChoose").GetComponent<Button>();
            m_LifeIconImage = Transform.Find("MapRoot/LifeChoose/LifeIcon").GetComponent<Image>();
            m_LifeInfoBgRectTransform = Transform.Find("MapRoot/LifeChoose/LifeInfoBg").GetComponent<RectTransform>();
            m_LifeNameTextMeshProUGUI = Transform.Find("MapRoot/LifeChoose/LifeInfoBg/LifeName").GetComponent<TextMeshProUGUI>();
            m_LifeLvTextMeshProUGUI = Transform.Find("MapRoot/LifeChoose/LifeInfoBg/LifeLv").GetComponent<TextMeshProUGUI>();
            m_LifeLvEffectImage = Transform.Find("MapRoot/LifeChoose/LifeLvEffect").GetComponent<Image>();
            m_LifeChooseAddImage = Transform.Find("MapRoot/LifeChoose/LifeChooseAdd").GetComponent<Image>();
            m_LifeChooseNoneImage = Transform.Find("MapRoot/LifeChoose/LifeChooseNone").GetComponent<Image>();
            m_GetTalentButton = Transform.Find("MapRoot/GetTalent").GetComponent<Button>();
            m_ActivateRootRectTransform = Transform.Find("InfoView/Viewport/Content/ActivateRoot").GetComponent<RectTransform>();
            m_ActivateDescTextMeshProUGUI = Transform.Find("InfoView/Viewport/Content/ActivateRoot/ActivateDesc").GetComponent<TextMeshProUGUI>();
            m_StarbodyDescTextMeshProUGUI = Transform.Find("InfoView/Viewport/Content/StarBodyRoot/StarbodyDesc").GetComponent<TextMeshProUGUI>();
            m_PreditDescTextMeshProUGUI = Transform.Find("InfoView/Viewport/Content/PreditRoot/PreditDesc").GetComponent<TextMeshProUGUI>();
            m_NoneDescImage = Transform.Find("InfoView/Viewport/Content/NoneDesc").GetComponent<Image>();
            m_NoneTipTextMeshProUGUI = Transform.Find("InfoView/Viewport/Content/NoneDesc/NoneTip").GetComponent<TextMeshProUGUI>();
            m_StartNewLifeButton = Transform.Find("Bottom/StartNewLife").GetComponent<Button>();
            m_ReturnButton = Transform.Find("Bottom/Return").GetComponent<Button>();
        }

        /// <summary>
        /// The sub-UI group overrides only forward to the base class; the panel has no sub groups
        /// of its own.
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
