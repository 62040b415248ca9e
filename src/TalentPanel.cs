/*
 * Runs the talent drawing screen. On init it caches the talent center, the icon atlas, the item
 * prefab and the talent database. It registers for held-talent and diamond messages on open and
 * removes them on close. It rebuilds the owned-talent list in star-body, Power, Wealth and Life
 * sections. Two toggles pick the draw mode, and switching spins the star map rings, flips the map
 * icon and relabels the draw button. A draw asks the talent center for a result, fills the info
 * card, plays a skippable six-second animation, then moves the icon onto the card and fades the
 * card in; starBodyState is the flag that draws, tips and switches all read.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCustomTip;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeTalent;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "TalentPanel")]
    public class TalentPanel : UIFormBase
    {
        #region Field

        /// <summary>
        /// Holds the map sprites, item backgrounds and info-bar sprites; it is assigned in
        /// InitResourceCache, so it is null until OnInit has run.
        /// </summary>
        private SpriteAtlas _IconAtlas;

        /// <summary>
        /// Supplies the diamond count, the draw times, the owned talent lists and the draw results.
        /// </summary>
        private TalentCenter _talentCenter;

        /// <summary>
        /// Prefab cloned once per owned talent by LoadTalentItem.
        /// </summary>
        private GameObject _talentItem;

        private TalentDatabase _talentDatabase;

        /// <summary>
        /// True while star-body draw mode is chosen; it starts true so the first draw and must-get
        /// check use the star-body pool. Only OnStarBodyChanged writes it.
        /// </summary>
        private bool starBodyState = true;

        /// <summary>
        /// Last value seen from the Predit toggle, kept so the switch animation runs only on a
        /// false-to-true change.
        /// </summary>
        private bool preditState;

        /// <summary>
        /// Label colours for the selected and unselected toggle, parsed once by CalToggleColor.
        /// </summary>
        private Color lightColor;
        private Color darkColor;

        /// <summary>
        /// InstallField also assigns each of these serialized references by a child path under the
        /// panel root.
        /// </summary>
        [SerializeField] private RectTransform m_OutCircleRectTransform = null;

        [SerializeField] private RectTransform m_SideCircleRectTransform = null;

        [SerializeField] private TextMeshProUGUI m_DrawTipTextMeshProUGUI = null;

        [SerializeField] private Toggle m_StarBodyToggle = null;

        [SerializeField] private TextMeshProUGUI m_StarBodyLabelTextMeshProUGUI = null;

        [SerializeField] private Toggle m_PreditToggle = null;

        [SerializeField] private TextMeshProUGUI m_PreditLabelTextMeshProUGUI = null;

        [SerializeField] private Image m_MapIconImage = null;

        [SerializeField] private Image m_MapIconFlipImage = null;

        [SerializeField] private TextMeshProUGUI m_MapTipTextMeshProUGUI = null;

        [SerializeField] private Button m_TipButton = null;

        [SerializeField] private TextMeshProUGUI m_DiamondNumTextMeshProUGUI = null;

        [SerializeField] private Button m_AddDiamondsButton = null;

        [SerializeField] private Button m_DrawButton = null;

        [SerializeField] private TextMeshProUGUI m_backFixTextMeshProUGUI = null;

        [SerializeField] private TextMeshProUGUI m_PrefixTextMeshProUGUI = null;

        [SerializeField] private ScrollRect m_TalentItemsScrollRect = null;

        [SerializeField] private RectTransform m_StarParentRectTransform = null;

        [SerializeField] private RectTransform m_StarBodyRootRectTransform = null;

        [SerializeField] private RectTransform m_PowerParentRectTransform = null;

        [SerializeField] private RectTransform m_PowerRootRectTransform = null;

        [SerializeField] private RectTransform m_WealthParentRectTransform = null;

        [SerializeField] private RectTransform m_WealthRootRectTransform = null;

        [SerializeField] private RectTransform m_LifeParentRectTransform = null;

        [SerializeField] private RectTransform m_LifeRootRectTransform = null;

        [SerializeField] private Button m_ReturnButton = null;

        /// <summary>
        /// Animation roots for a star-body draw (Firs) and a Predit draw (Second); each needs an
        /// Animator and a child Image at UI_FX/UI/Image.
        /// </summary>
        [SerializeField] private RectTransform m_FirsDrawAnimRectTransform = null;

        [SerializeField] private RectTransform m_SecondDrawAnimRectTransform = null;

        /// <summary>
        /// Result card; OnDrawClick and the close button drive its alpha, interactable state and
        /// active state.
        /// </summary>
        [SerializeField] private CanvasGroup m_TalentInfoCanvasGroup = null;

        [SerializeField] private Image m_BlackMaskImage = null;

        [SerializeField] private TextMeshProUGUI m_TitleTextMeshProUGUI = null;

        [SerializeField] private TextMeshProUGUI m_NiceWordTextMeshProUGUI = null;

        [SerializeField] private Image m_TalentIconImage = null;

        [SerializeField] private TextMeshProUGUI m_FullNameTextMeshProUGUI = null;

        [SerializeField] private TextMeshProUGUI m_AllLvTextMeshProUGUI = null;

        [SerializeField] private TextMeshProUGUI m_DescTextMeshProUGUI = null;

        [SerializeField] private Button m_CloseTalentInfoButton = null;

        [SerializeField] private Button m_SkipButton = null;

        #endregion

        #region AnimMethod

        /// <summary>
        /// DOTween setter for the first half of the map flip; it writes the tweened value as the X
        /// rotation of the map icon.
        /// </summary>
        private void SetMapIconFlipOutAngle(float v)
        {
            m_MapIconImage.rectTransform.localEulerAngles = new Vector3(v, 0, 0);
        }

        /// <summary>
        /// Setter for the second half of the flip; it writes the same X rotation on the map icon,
        /// so the turn continues from where the first half stopped.
        /// </summary>
        private void SetMapIconFlipInAngle(float v)
        {
            m_MapIconImage.rectTransform.localEulerAngles = new Vector3(v, 0, 0);
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Runs once. Colours are parsed before InitBtns binds the toggle handlers that read them,
        /// and the resource cache must exist before OnOpen calls RefreshUI.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            CalToggleColor();

            InitBtns();

            InitResourceCache();
        }

        /// <summary>
        /// On every open, listeners are registered, then the diamond count, talent list and
        /// must-get tip are read fresh from the talent center.
        /// </summary>
        public override void OnOpen(object userData)
        {
            RegistryUIMessage();

            RefreshUI();

            base.OnOpen(userData);
        }

        /// <summary>
        /// Removes exactly the two listeners added in RegistryUIMessage, so a reopened panel does
        /// not receive each message twice.
        /// </summary>
        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);

            RemoveUIMessage();
        }

        #endregion

        #region PrivateMethodSection

        /// <summary>
        /// Calling RemoveAllListeners before each AddListener keeps one handler per control.
        /// </summary>
        private void InitBtns()
        {
            m_ReturnButton.AddReturnListenerWithAudio(() => { CoreHotFix.UI.Close(this); });

            m_StarBodyToggle.onValueChanged.RemoveAllListeners();
            m_StarBodyToggle.onValueChanged.AddListener(OnStarBodyChanged);
            m_PreditToggle.onValueChanged.RemoveAllListeners();
            m_PreditToggle.onValueChanged.AddListener(OnPreditChanged);

            m_TipButton.AddBtnListenerWithAudio(OnTipClick);
            m_DrawButton.AddBtnListenerWithAudio(OnDrawClick);
            m_AddDiamondsButton.onClick.RemoveAllListeners();
            m_AddDiamondsButton.onClick.AddListener(() =>
            {
                // The task is not awaited; while the panel is open, the shown count changes
                // through OnDiamondRefresh.
                App.Make<AchivementTaskCenter>().WatchDiamondAd().Forget();
            });

            m_CloseTalentInfoButton.onClick.RemoveAllListeners();
            m_CloseTalentInfoButton.onClick.AddListener(async () =>
            {
                // Kills any running fade, such as the fade-in started by OnDrawClick, then fades
                // out and hides the card once alpha reaches 0.
                m_TalentInfoCanvasGroup.DOKill();
                await m_TalentInfoCanvasGroup.DOFade(0, 0.3f);
                m_TalentInfoCanvasGroup.gameObject.SetActive(false);
            });
        }

        private void InitResourceCache()
        {
            _talentCenter = App.Make<TalentCenter>();

            // Both assets are fetched by key; the atlas serves every sprite name built later in
            // this class.
            _IconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            _talentItem = DatabaseSet.GetAsset<GameObject>("TalentItem");

            _talentDatabase = DatabaseSet.GetDatabase<TalentDatabase>();
        }

        //监听UI消息
        private void RegistryUIMessage()
        {
            // Held-talent changes come through the life event dispatcher, while diamond updates
            // come through the UI message receiver, so each needs its own remove call.
            CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.HoldTalentsChanged, OnHoldTalentsChanged);
            RegisterUIMessageReceiver(Constant.UIMsg.RefreshDiamondNum, OnDiamondRefresh);
        }

        //移除UI消息
        private void RemoveUIMessage()
        {
            RemoveUIMessageReceiver(Constant.UIMsg.RefreshDiamondNum, OnDiamondRefresh);
            CustomHelper.LifeEventRemoveListener(Constant.UIMsg.HoldTalentsChanged, OnHoldTalentsChanged);
        }

        private void OnDiamondRefresh(object num)
        {
            // The untyped message payload is passed straight to MoneyFormat.
            m_DiamondNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(num);
        }

        /// <summary>
        /// Any change to held talents rebuilds the whole list; the payload and args are ignored.
        /// </summary>
        private void OnHoldTalentsChanged(object data, EventArgs args)
        {
            LoadTalents();
        }

        private void RefreshUI()
        {
            m_DiamondNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(_talentCenter.DiamondNum);

            LoadTalents();
            RefreshMustUI();
        }

        /// <summary>
        /// Uses the talent center's draw time for the current mode as the remaining count.
        /// </summary>
        private void RefreshMustUI()
        {
            RefreshMustUI(_talentCenter.GetDrawTime(starBodyState));
        }

        /// <summary>
        /// The tip is visible only while the database reports a guaranteed new talent still pending
        /// for the current mode. With leftTime 1 the text reads as "this draw"; with 3 it reads as
        /// "3 more draws". Either way it is followed by the guaranteed-new phrase and the mode
        /// name.
        /// </summary>
        private void RefreshMustUI(int leftTime)
        {
            var check = _talentDatabase.CheckMustLeftTalent(starBodyState);
            m_DrawTipTextMeshProUGUI.gameObject.SetActive(check);
            if (check)
            {
                var tip = leftTime == 1 ? "本次抽取" : $"再抽{leftTime}次";
                m_DrawTipTextMeshProUGUI.text = tip + "必得全新" + (starBodyState ? "星体" : "预兆");
            }
        }

        #endregion

        #region UIApply

        /// <summary>
        /// Both labels are recoloured on every change, so the selected mode's label is light and
        /// the other is dark. The switch animation starts only when this toggle turns on while
        /// starBodyState was false. starBodyState then follows the toggle, so turning it off puts
        /// draws in Predit mode.
        /// </summary>
        private void OnStarBodyChanged(bool b)
        {
            m_StarBodyLabelTextMeshProUGUI.color = GetToggleColor(b);
            m_PreditLabelTextMeshProUGUI.color = GetToggleColor(!b);

            if (b && starBodyState == false) SwitchDrawRoot(true).Forget();
            starBodyState = b;
        }

        /// <summary>
        /// Recolours the labels the opposite way and starts the Predit switch on a false-to-true
        /// change. It never writes starBodyState, which follows the star-body toggle alone.
        /// </summary>
        private void OnPreditChanged(bool b)
        {
            m_StarBodyLabelTextMeshProUGUI.color = GetToggleColor(!b);
            m_PreditLabelTextMeshProUGUI.color = GetToggleColor(b);

            if (b && preditState == false) SwitchDrawRoot(false).Forget();

            preditState = b;
        }

        /// <summary>
        /// Two guard dialogs, for an exhausted pool and for too few diamonds, end the method early,
        /// and a null config ends it silently. Otherwise it fills the info card and plays the
        /// current mode's animation for six seconds or until Skip. It then moves the animated icon
        /// onto the card and fades the card in.
        /// </summary>
        private async void OnDrawClick()
        {
            // Checked before DrawTalents, so no draw is attempted once every talent of the current
            // mode is owned.
            if (!_talentDatabase.CheckLeftTalent(starBodyState))
            {
                DialogFactory.Dialog(EnumDialogType.normalDialog, EnumDialogStyle.style2, EnumActivitiesType.common, EnumAnimType.normalDialog)
                    .SetTitle("天赋抽取")
                    .AddText($"{(starBodyState ? "星体" : "预兆")}天赋已经全部抽取")
                    .Show(EnumDialogPriorityType.middle, null, EnumSfxAudio.sfx_condition_not_met);
                return;
            }

            var result = _talentCenter.DrawTalents(starBodyState);

            if (result.Feedback == EnumDrawTalentFeedback.NotEnoughDiamond)
            {
                DialogFactory.Dialog(EnumDialogType.normalDialog, EnumDialogStyle.style2, EnumActivitiesType.common, EnumAnimType.normalDialog)
                    .SetTitle("天赋抽取")
                    .AddText("钻石不足")
                    .Show(EnumDialogPriorityType.middle, null, EnumSfxAudio.sfx_condition_not_met);
                return;
            }

            // A result without a config shows nothing.
            if (result.Config == null) return;

            string title;
            string niceWord;
            AssetReferenceSprite icon;
            string fullName;
            string allLv;
            string desc;

            var config = result.Config;
            // A BigTalentConfig gets the star-body card texts; any other config is cast to
            // SmallTalentConfig.
            if (config is BigTalentConfig bigTalentConfig)
            {
                App.Make<AudioManager>().Play(EnumTalentAudio.fix_star_aquired);
                title = $"星体·{bigTalentConfig.BigTalentEffectType.GetEnumTextName()}";
                niceWord = bigTalentConfig.NiceWord;
                icon = bigTalentConfig.Icon;
                // The star type's text name has the 体 character removed before it is joined to the
                // talent name.
                fullName = $"{bigTalentConfig.TalentStarType.GetEnumTextName().Replace("体", "")}·{bigTalentConfig.Name}";
                allLv = $"共{bigTalentConfig.Effects.Count.ArabToChinese()}级";
                desc = bigTalentConfig.Desc;
            }
            else
            {
                App.Make<AudioManager>().Play(EnumTalentAudio.fix_predict_aquired);
                var smallTalentConfig = config as SmallTalentConfig;
                title = $"预兆·{smallTalentConfig.SmallTalentType.GetEnumTextName()}";
                niceWord = smallTalentConfig.NiceWord;
                icon = smallTalentConfig.Icon;
                fullName = smallTalentConfig.Name;
                // Small talents show two fewer levels than their Effects count; for example, 5
                // effects show 3 levels, formatted by ArabToChinese.
                allLv = $"共{(smallTalentConfig.Effects.Count - 2).ArabToChinese()}级";
                desc = smallTalentConfig.Desc;
            }

            // On a repeat, the description is replaced by the payback line, with PaybackDiamond
            // inside a colour tag.
            if (result.Feedback == EnumDrawTalentFeedback.Repeat)
            {
                desc = $"重复获得，返还<color=#6BC6E0>{result.PaybackDiamond}</color>钻石";
            }

            m_TitleTextMeshProUGUI.text = title;
            m_NiceWordTextMeshProUGUI.text = niceWord;
            // The card icon loads at 311×311.
            CustomHelper.LoadSprite(icon, m_TalentIconImage, new Vector2(311, 311)).Forget();
            m_FullNameTextMeshProUGUI.text = fullName;
            m_AllLvTextMeshProUGUI.text = allLv;
            m_DescTextMeshProUGUI.text = desc;


            //Anim
            //1.Init anim 星图有一个转出去的动画，目前写死6秒
            //抽天赋成功
            Animator drawAnimator = null;
            RectTransform drawRectTransform = null;
            Image iconRenderer = null;
            // Star-body draws use the first animation root and Predit draws use the second. Both
            // are searched with the same child path, so each prefab must keep UI_FX/UI/Image.
            if (starBodyState)
            {
                drawRectTransform = m_FirsDrawAnimRectTransform;
                drawAnimator = m_FirsDrawAnimRectTransform.GetComponent<Animator>();
                iconRenderer = m_FirsDrawAnimRectTransform.Find("UI_FX/UI/Image").GetComponent<Image>();
            }
            else
            {
                drawRectTransform = m_SecondDrawAnimRectTransform;
                drawAnimator = m_SecondDrawAnimRectTransform.GetComponent<Animator>();
                iconRenderer = m_SecondDrawAnimRectTransform.Find("UI_FX/UI/Image").GetComponent<Image>();
            }

            // The animated icon loads at 100×100; it is scaled by 3.11 later, giving about 311 to
            // match the card icon.
            CustomHelper.LoadSprite(icon, iconRenderer, new Vector2(100.0f, 100f)).Forget();

            // Uses the count returned with the result instead of asking the center again.
            RefreshMustUI(result.MustTimeLeft);

            // The card is active but transparent and non-interactive, so it waits behind the
            // animation without taking clicks.
            m_TalentInfoCanvasGroup.alpha = 0;
            m_TalentInfoCanvasGroup.interactable = false;
            m_TalentInfoCanvasGroup.gameObject.SetActive(true);
            drawAnimator.enabled = true;
            drawRectTransform.gameObject.SetActive(true);

            // A new token source is made for each draw, and the skip handler is rebound each time,
            // so Skip cancels only this draw's wait.
            var cancellationTokenSource = new CancellationTokenSource();
            if (m_SkipButton != null)
            {
                m_SkipButton.gameObject.SetActive(true);
                m_SkipButton.onClick.RemoveAllListeners();
                m_SkipButton.onClick.AddListener(() =>
                {
                    cancellationTokenSource.Cancel();
                    m_SkipButton.gameObject.SetActive(false);
                });
            }

            // Waits six seconds or until Skip cancels the token. SuppressCancellationThrow turns a
            // cancellation into a returned flag instead of an exception, so both paths carry on
            // below.
            var isSkip = await UniTask.Delay(TimeSpan.FromSeconds(6), cancellationToken: cancellationTokenSource.Token).SuppressCancellationThrow();
            m_SkipButton.gameObject.SetActive(false);

            // The Animator is stopped before the tweens so it no longer writes the icon's
            // transform while the icon moves.
            drawAnimator.enabled = false;

            // Scale and move run together for 0.5 s; only the move is awaited, and both share the
            // same duration.
            iconRenderer.transform.DOScale(3.11f, 0.5f);
            await iconRenderer.transform.DOMove(m_TalentIconImage.transform.position, 0.5f);
            m_TalentInfoCanvasGroup.interactable = true;

            m_TalentInfoCanvasGroup.alpha = 0;
            m_BlackMaskImage.DOKill();
            // The mask jumps to full opacity at once and the card fades in over 0.5 s. Then the
            // animation root is hidden and the mask eases to 0.99 alpha.
            m_BlackMaskImage.DOFade(1, 0);
            await m_TalentInfoCanvasGroup.DOFade(1, 0.5f);
            drawRectTransform.gameObject.SetActive(false);
            m_BlackMaskImage.DOFade(0.99f, 0.3f);
        }

        private void OnTipClick()
        {
        }

        /// <summary>
        /// Parses the two hex label colours once; GetToggleColor only reads the cached values.
        /// </summary>
        private void CalToggleColor()
        {
            var lightHtml = "#EFE3CB";
            var darkHtml = "#716665";
            ColorUtility.TryParseHtmlString(lightHtml, out var color);
            lightColor = color;
            ColorUtility.TryParseHtmlString(darkHtml, out color);
            darkColor = color;
        }

        private Color GetToggleColor(bool b)
        {
            return b ? lightColor : darkColor;
        }

        /// <summary>
        /// Turns off the Draw and Return buttons' enabled flag for the switch. It starts the two
        /// ring spins and the map flip together and crossfades the map tip text. When all three
        /// tasks finish, it sets the draw button's prefix and closing text and refreshes the
        /// must-get tip.
        /// </summary>
        private async UniTask SwitchDrawRoot(bool isStarBody)
        {
            App.Make<AudioManager>().Play(EnumTalentAudio.fix_map_switch);
            m_DrawButton.enabled = false;
            m_ReturnButton.enabled = false;

            // These are (from, to) pairs. Star body spins the outer ring 0→-180 and the side ring
            // 0→360, and Predit runs each pair in reverse, so alternating switches return the
            // rings to their start.
            var outCircleAngle = isStarBody ? new Vector2(0, -180) : new Vector2(-180, 0);
            var sideCircleAngle = isStarBody ? new Vector2(0, 360) : new Vector2(360, 0);
            // The map sprite is looked up in the icon atlas by this name, so the atlas must hold
            // both variants.
            var mapSpriteName = "Img_TalentMap_" + (isStarBody ? "StarBody" : "Predit");

            var tasks = new[]
            {
                DOTween.To(v => m_OutCircleRectTransform.localEulerAngles = new Vector3(0, 0, v), outCircleAngle.x, outCircleAngle.y, 0.5f).SetEase(Ease.Linear).ToUniTask(),
                DOTween.To(v => m_SideCircleRectTransform.localEulerAngles = new Vector3(0, 0, v), sideCircleAngle.x, sideCircleAngle.y, 0.5f).SetEase(Ease.Linear).ToUniTask(),
                FlipMap(_IconAtlas.GetSprite(mapSpriteName))
            };

            // The tip fade is not part of tasks, so WhenAll does not wait for it; its two 0.25 s
            // halves add up to the spins' 0.5 s.
            m_MapTipTextMeshProUGUI.DOKill();
            m_MapTipTextMeshProUGUI.DOFade(0, 0.25f).OnComplete(() =>
            {
                m_MapTipTextMeshProUGUI.text = isStarBody ? "探索本命星体" : "揭示人生预兆";
                m_MapTipTextMeshProUGUI.DOFade(1, 0.25f);
            });

            await UniTask.WhenAll(tasks);

            // The closing text is 90 for star body and 60 for Predit.
            m_PrefixTextMeshProUGUI.text = isStarBody ? "抽取星体（" : "抽取预兆（";
            m_backFixTextMeshProUGUI.text = isStarBody ? "90）" : "60）";
            // This reads starBodyState as it stands after the awaited tasks finish, not as it
            // stood when the switch began.
            RefreshMustUI();

            m_DrawButton.enabled = true;
            m_ReturnButton.enabled = true;
        }

        /// <summary>
        /// Flips the map icon 90° about X, swaps the sprite at the edge-on point, then turns it
        /// another 90°. Starting at 0, the halves run 0→90 and 90→180; 180 % 360 is not 0, so the
        /// flip image is shown and receives the sprite. Starting at 180, they run 180→270 and
        /// 270→360; 360 % 360 is 0, so the flip image is hidden and the main image gets the sprite.
        /// </summary>
        private async UniTask FlipMap(Sprite sp)
        {
            // World eulerAngles can report an X rotation of 180 as (0, 180, 180). ConvertAngle
            // maps that back to X = 180, so the next flip continues from 180 instead of 0.
            var localEulerAngles = ConvertAngle(m_MapIconImage.rectTransform.eulerAngles);
            var v = new Vector2(localEulerAngles.x, localEulerAngles.x + 90);

            var v1 = new Vector2(v.y, v.y + 90);
            var flipState = v1.y % 360 != 0;

            await DOTween.To(SetMapIconFlipOutAngle, v.x, v.y, 0.25f).SetEase(Ease.Linear);
            m_MapIconFlipImage.gameObject.SetActive(flipState);
            (flipState ? m_MapIconFlipImage : m_MapIconImage).sprite = sp;
            await DOTween.To(SetMapIconFlipInAngle, v1.x, v1.y, 0.25f).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Rewrites only the case where y equals z at ±180 and x truncates to 0, returning (y, 0,
        /// 0); any other angle passes through unchanged.
        /// </summary>
        private Vector3 ConvertAngle(Vector3 local)
        {
            if (local.y == local.z)
            {
                if (local.z == 180 || local.z == -180)
                {
                    if ((int)local.x == 0)
                    {
                        return new Vector3(local.y, 0, 0);
                    }
                }
            }

            return local;
        }

        /// <summary>
        /// Rebuilds from scratch. It clears all four roots and splits small talents by
        /// SmallTalentType into Power, Wealth and Life. It hides any section with no entries, then
        /// instantiates one item per talent; small talents of any other type are not shown.
        /// </summary>
        private void LoadTalents()
        {
            CustomHelper.ClearChilds(m_StarBodyRootRectTransform);
            CustomHelper.ClearChilds(m_PowerRootRectTransform);
            CustomHelper.ClearChilds(m_WealthRootRectTransform);
            CustomHelper.ClearChilds(m_LifeRootRectTransform);

            var bigTalents = _talentCenter.GetTalentsData(true);

            var smallTalents = _talentCenter.GetTalentsData(false);

            // Three passes over the same list, one per type; each entry's config is read as a
            // SmallTalentConfig.
            var talent1 = smallTalents.FindAll(o => o.GeTalentConfig<SmallTalentConfig>().SmallTalentType == EnumSmallTalentType.Power);
            var talent2 = smallTalents.FindAll(o => o.GeTalentConfig<SmallTalentConfig>().SmallTalentType == EnumSmallTalentType.Wealth);
            var talent3 = smallTalents.FindAll(o => o.GeTalentConfig<SmallTalentConfig>().SmallTalentType == EnumSmallTalentType.Life);

            m_StarParentRectTransform.gameObject.SetActive(bigTalents.Count > 0);
            m_PowerParentRectTransform.gameObject.SetActive(talent1.Count > 0);
            m_WealthParentRectTransform.gameObject.SetActive(talent2.Count > 0);
            m_LifeParentRectTransform.gameObject.SetActive(talent3.Count > 0);

            foreach (var talentData in bigTalents)
            {
                LoadTalentItem(talentData, m_StarBodyRootRectTransform);
            }

            foreach (var talentData in talent1)
            {
                LoadTalentItem(talentData, m_PowerRootRectTransform);
            }

            foreach (var talentData in talent2)
            {
                LoadTalentItem(talentData, m_WealthRootRectTransform);
            }

            foreach (var talentData in talent3)
            {
                LoadTalentItem(talentData, m_LifeRootRectTransform);
            }
        }

        /// <summary>
        /// Copies only the entries whose key is a T into a new dictionary, keeping their values;
        /// other keys are dropped.
        /// </summary>
        public Dictionary<T, int> ConvertDicType<T, T1>(Dictionary<T1, int> list) where T : T1
        {
            var result = new Dictionary<T, int>();
            foreach (var o in list)
            {
                if (o.Key is T t) result.Add(t, o.Value);
            }

            return result;
        }

        /// <summary>
        /// Clones the item prefab under parent and fills the 172×172 icon, circle background, info
        /// bar, name and level. The prefab root needs an Image and a Button, plus Icon, InfoBg,
        /// InfoBg/Name and InfoBg/Lv children.
        /// </summary>
        private void LoadTalentItem(TalentData talentData, Transform parent)
        {
            var go = Instantiate(_talentItem, parent);
            var trans = go.transform;

            var talentConfig = talentData.GetBaseTalentConfig();

            CustomHelper.LoadSprite(talentConfig.Icon, trans.Find("Icon").GetComponent<Image>(), new Vector2(172, 172)).Forget();

            trans.GetComponent<Image>().sprite = GetCircleBg(talentConfig);

            // FactLv is shown as-is in the Lv label.
            var lv = talentData.FactLv;
            var spriteName = "Img_TalentItem_NormalInfo";
            var flag = true;


            // Only star talents with the Malus effect get the negative info sprite and the dark
            // text colour; every other talent gets the normal sprite and light text.
            if (talentData.IsBigTalent() && talentData.GeTalentConfig<BigTalentConfig>().BigTalentEffectType == EnumBigTalentEffectType.Malus)
            {
                spriteName = "Img_TalentItem_NegativeInfo";
                flag = false;
            }


            trans.Find("InfoBg").GetComponent<Image>().sprite = _IconAtlas.GetSprite(spriteName);

            var nameLabel = trans.Find("InfoBg/Name").GetComponent<TextMeshProUGUI>();
            nameLabel.text = talentConfig.Name;
            ColorUtility.TryParseHtmlString(flag ? "#EEE4C9" : "#2B1F22", out var outColor);
            nameLabel.color = outColor;

            var lvLabel = trans.Find("InfoBg/Lv").GetComponent<TextMeshProUGUI>();
            lvLabel.text = $"{lv}";
            lvLabel.color = outColor;

            // Clicking the item opens the talent tip for this talentData.
            trans.GetComponent<Button>().AddBtnListenerWithAudio(() => { CustomTipFactory.Show<LifeTalentItemInfo>(talentData); });
        }

        /// <summary>
        /// The background sprite name comes from the enum name. Star talents use "Star" plus their
        /// effect type, and small talents use their type name, so Power gives
        /// Img_TalentItemBg_Power. Any other config returns null, leaving the item's Image without
        /// a sprite.
        /// </summary>
        private Sprite GetCircleBg(BaseTalentConfig talentConfig)
        {
            string name;
            if (talentConfig is BigTalentConfig bigTalentConfig)
            {
                name = $"Star{bigTalentConfig.BigTalentEffectType}";
            }
            else if (talentConfig is SmallTalentConfig smallTalentConfig)
            {
                name = $"{smallTalentConfig.SmallTalentType}";
            }
            else
            {
                return null;
            }

            return _IconAtlas.GetSprite($"Img_TalentItemBg_{name}");
        }

        #endregion

        #region UIMethodGenerated

        /// <summary>
        /// Looks up each control by its path under the panel root. If a child is renamed or moved
        /// in the prefab, Find returns null and the GetComponent call on it throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();

            m_OutCircleRectTransform = this.Transform.Find("StarMap/OutCircle").GetComponent<RectTransform>();
            m_SideCircleRectTransform = this.Transform.Find("StarMap/SideCircle").GetComponent<RectTransform>();
            m_DrawTipTextMeshProUGUI = this.Transform.Find("StarMap/SideCircle/DrawTip").GetComponent<TextMeshProUGUI>();
            m_StarBodyToggle = this.Transform.Find("StarMap/SideCircle/TgGroup/StarBody").GetComponent<Toggle>();
            m_StarBodyLabelTextMeshProUGUI = this.Transform.Find("StarMap/SideCircle/TgGroup/StarBody/StarBodyLabel").GetComponent<TextMeshProUGUI>();
            m_PreditToggle = this.Transform.Find("StarMap/SideCircle/TgGroup/Predit").GetComponent<Toggle>();
            m_PreditLabelTextMeshProUGUI = this.Transform.Find("StarMap/SideCircle/TgGroup/Predit/PreditLabel").GetComponent<TextMeshProUGUI>();
            m_MapIconImage = this.Transform.Find("StarMap/MapIcon").GetComponent<Image>();
            m_MapIconFlipImage = this.Transform.Find("StarMap/MapIcon/MapIconFlip").GetComponent<Image>();
            m_MapTipTextMeshProUGUI = this.Transform.Find("StarMap/MapTip").GetComponent<TextMeshProUGUI>();
            m_TipButton = this.Transform.Find("Title/Tip").GetComponent<Button>();
            m_DiamondNumTextMeshProUGUI = this.Transform.Find("DiamindRoot/DiamondNum").GetComponent<TextMeshProUGUI>();
            m_AddDiamondsButton = this.Transform.Find("DiamindRoot/AddDiamonds").GetComponent<Button>();
            m_DrawButton = this.Transform.Find("Draw").GetComponent<Button>();
            m_backFixTextMeshProUGUI = this.Transform.Find("Draw/backFix").GetComponent<TextMeshProUGUI>();
            m_PrefixTextMeshProUGUI = this.Transform.Find("Draw/Prefix").GetComponent<TextMeshProUGUI>();
            m_TalentItemsScrollRect = this.Transform.Find("TalentItemRoot/TalentItems").GetComponent<ScrollRect>();
            m_StarParentRectTransform = this.Transform.Find("TalentItemRoot/TalentItems/Viewport/Content/StarParent").GetComponent<RectTransform>();
            m_StarBodyRootRectTransform = this.Transform.Find("TalentItemRoot/TalentItems/Viewport/Content/StarParent/StarBodyRoot").GetComponent<RectTransform>();
            m_PowerParentRectTransform = this.Transform.Find("TalentItemRoot/TalentItems/Viewport/Content/PowerParent").GetComponent<RectTransform>();
            m_PowerRootRectTransform = this.Transform.Find("TalentItemRoot/TalentItems/Viewport/Content/PowerParent/PowerRoot").GetComponent<RectTransform>();
            m_WealthParentRectTransform = this.Transform.Find("TalentItemRoot/TalentItems/Viewport/Content/WealthParent").GetComponent<RectTransform>();
            m_WealthRootRectTransform = this.Transform.Find("TalentItemRoot/TalentItems/Viewport/Content/WealthParent/WealthRoot").GetComponent<RectTransform>();
            m_LifeParentRectTransform = this.Transform.Find("TalentItemRoot/TalentItems/Viewport/Content/LifeParent").GetComponent<RectTransform>();
            m_LifeRootRectTransform = this.Transform.Find("TalentItemRoot/TalentItems/Viewport/Content/LifeParent/LifeRoot").GetComponent<RectTransform>();
            m_ReturnButton = this.Transform.Find("Return").GetComponent<Button>();
            m_FirsDrawAnimRectTransform = this.Transform.Find("FirsDrawAnim").GetComponent<RectTransform>();
            m_SecondDrawAnimRectTransform = this.Transform.Find("SecondDrawAnim").GetComponent<RectTransform>();
            m_TalentInfoCanvasGroup = this.Transform.Find("TalentInfo").GetComponent<CanvasGroup>();
            m_BlackMaskImage = this.Transform.Find("TalentInfo/BlackMask").GetComponent<Image>();
            m_TitleTextMeshProUGUI = this.Transform.Find("TalentInfo/Title").GetComponent<TextMeshProUGUI>();
            m_NiceWordTextMeshProUGUI = this.Transform.Find("TalentInfo/NiceWord").GetComponent<TextMeshProUGUI>();
            m_TalentIconImage = this.Transform.Find("TalentInfo/TalentIcon").GetComponent<Image>();
            m_FullNameTextMeshProUGUI = this.Transform.Find("TalentInfo/FullName").GetComponent<TextMeshProUGUI>();
            m_AllLvTextMeshProUGUI = this.Transform.Find("TalentInfo/AllLv").GetComponent<TextMeshProUGUI>();
            m_DescTextMeshProUGUI = this.Transform.Find("TalentInfo/Desc").GetComponent<TextMeshProUGUI>();
            m_CloseTalentInfoButton = this.Transform.Find("TalentInfo/CloseTalentInfo").GetComponent<Button>();
            m_SkipButton = this.Transform.Find("Skip").GetComponent<Button>();
        }

        /// <summary>
        /// These sub-UI group overrides only forward to the base class.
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

        #endregion
    }
}
