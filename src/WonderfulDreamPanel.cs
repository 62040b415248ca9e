/*
 * Drives a three-step dream choice on one panel. The player picks one of three dreamlands, then
 * one of up to five item icons from that land, and a result screen shows the chosen lot before the
 * panel closes through a transition. OnOpen resets the roots and awaits StartMubuAnim, which loads
 * the lands and their small effects and starts the opening animator clip carrying an event named
 * like the "EnableDreamLandBtns" UI message, whose receiver turns the land buttons on. A land
 * click runs DoFillAnim, LoadElement and DisPlayElement; an icon click runs HideElement,
 * DoHideAnim, ShowResult, MakeAllScreenClick and ProcedureComplete. The full-screen Mubu button is
 * rewired at each step, and curChooseDreamLot, selectedLand and curLandEffect carry the choice
 * from step to step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDeathReview;
using SecondLife.Game.LifeDream;
using SecondLife.Helper;
using SecondLife.UI.Mono;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using SecondLife.Game.LifeStickers;

namespace HotFixUIForm
{
    /// <summary>
    /// Binds the form to the prefab of that name. InstallField also resolves each serialized field
    /// below by a child path, so the child names in those paths must match this prefab.
    /// </summary>
    [UIPrefabName(Name = "WonderfulDreamPanel")]
    public class WonderfulDreamPanel : UIFormBase
    {
        /// <summary>
        /// Curtain, land-button, element-slot, result, title and effect references. InstallField
        /// assigns each of them from the hierarchy, replacing any inspector value.
        /// </summary>
        [SerializeField]
        private Canvas m_WonderfulDreamPanelCanvas;

        [SerializeField]
        private Animator m_WonderfulDreamPanelAnimator;

        [SerializeField]
        private RectTransform m_CurtainRectTransform;

        [SerializeField]
        private Transform m_Curtain_leftTransform;

        [SerializeField]
        private SpriteRenderer m_curtainLeftSpriteRenderer;

        [SerializeField]
        private Transform m_Curtain_rightTransform;

        [SerializeField]
        private SpriteRenderer m_curtainRightSpriteRenderer;

        [SerializeField]
        private RectTransform m_DreamLandRootRectTransform;

        [SerializeField]
        private Button m_FirstLandButton;

        [SerializeField]
        private RectTransform m_FirstLandRectTransform;

        [SerializeField]
        private Image m_FirstLandImage;

        [SerializeField]
        private Image m_FirstLandkuangImage;

        [SerializeField]
        private Button m_SecondLandButton;

        [SerializeField]
        private RectTransform m_SecondLandRectTransform;

        [SerializeField]
        private Image m_SecondLandImage;

        [SerializeField]
        private Image m_SecondLandkuangImage;

        [SerializeField]
        private Button m_ThirdLandButton;

        [SerializeField]
        private RectTransform m_ThirdLandRectTransform;
        [SerializeField]
        private Image m_ThirdLandImage;

        [SerializeField]
        private Image m_ThirdLandkuangImage;

        [SerializeField]
        private TextMeshProUGUI m_LandLabelTextMeshProUGUI;

        [SerializeField]
        private RectTransform m_DreamElementRootRectTransform;

        /// <summary>
        /// Five element slots. Each has a root transform that DisPlayElement and DoHideAnim move
        /// vertically, an icon renderer nested under l1/l2/l3/l4 that receives a lot's icon and
        /// click event, and a line renderer that sits one sorting step below its icon.
        /// </summary>
        [SerializeField]
        private Transform m_ElementItem1Transform;

        [SerializeField]
        private SpriteRenderer m_ItemIcon1SpriteRenderer;

        [SerializeField]
        private SpriteRenderer m_line1SpriteRenderer;

        [SerializeField]
        private Transform m_ElementItem2Transform;

        [SerializeField]
        private SpriteRenderer m_ItemIcon2SpriteRenderer;

        [SerializeField]
        private SpriteRenderer m_line2SpriteRenderer;

        [SerializeField]
        private Transform m_ElementItem3Transform;

        [SerializeField]
        private SpriteRenderer m_ItemIcon3SpriteRenderer;

        [SerializeField]
        private SpriteRenderer m_line3SpriteRenderer;

        [SerializeField]
        private Transform m_ElementItem4Transform;

        [SerializeField]
        private SpriteRenderer m_ItemIcon4SpriteRenderer;

        [SerializeField]
        private SpriteRenderer m_line4SpriteRenderer;

        [SerializeField]
        private Transform m_ElementItem5Transform;

        [SerializeField]
        private SpriteRenderer m_ItemIcon5SpriteRenderer;

        [SerializeField]
        private SpriteRenderer m_line5SpriteRenderer;

        [SerializeField]
        private TextMeshProUGUI m_ElementLabelTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_ResultRootRectTransform;

        [SerializeField]
        private Image m_ChoosedItemIconImage;

        [SerializeField]
        private TextMeshProUGUI m_ResultLabelTextMeshProUGUI;

        [SerializeField]
        private RectTransform m_TitleRootRectTransform;

        [SerializeField]
        private SpriteRenderer m_Curtain_aboveSpriteRenderer;

        [SerializeField]
        private Transform m_TitleTransform;

        [SerializeField]
        private SpriteRenderer m_titleIconSpriteRenderer;

        [SerializeField]
        private Transform m_MoonTransform;

        [SerializeField]
        private SpriteRenderer m_moonSpriteRenderer;

        [SerializeField]
        private RectTransform m_MaskRectTransform;

        /// <summary>
        /// Full-screen land effects. PlayCurLandEffect activates one of them from the chosen land's
        /// Tag, and ProcedureComplete deactivates it again.
        /// </summary>
        [SerializeField]
        private RectTransform m_FirstLandEffectRectTransform;

        [SerializeField]
        private RectTransform m_SecondLandEffectRectTransform;

        [SerializeField]
        private RectTransform m_ThirdLandEffectRectTransform;

        [SerializeField]
        private RectTransform m_FourthLandEffectRectTransform;

        /// <summary>
        /// Image, canvas and button all live on the same "Mubu" object, so activating or hiding any
        /// one of them shows or hides all three. The button is reused as the tap target at every
        /// step.
        /// </summary>
        [SerializeField]
        private Image m_MubuImage;

        [SerializeField]
        private Canvas m_MubuCanvas;

        [SerializeField]
        private Button m_MubuButton;

        /// <summary>
        /// Fetched once in OnInit; supplies the three lands and the lots belonging to other lands.
        /// </summary>
        private StrangeDreamDatabase dreamDatabase;
        /// <summary>
        /// Text that grows as the flow advances: the land label when lands load, then the "you are
        /// in" element label after a land is picked, then the chosen lot's content after an icon is
        /// picked.
        /// </summary>
        private string hisStr;

        /// <summary>
        /// The lot picked in HideElement. StartMubuAnim clears it on each open, and
        /// ProcedureComplete does nothing while it is null.
        /// </summary>
        private StrangeDreamLots curChooseDreamLot;

        /// <summary>
        /// The full-screen land effect activated by PlayCurLandEffect; the transition callback in
        /// ProcedureComplete deactivates it before closing the panel.
        /// </summary>
        private GameObject curLandEffect;
        /// <summary>
        /// The three small land-button effect instances created in LoadDreamLands and released by
        /// CloseAllSmallEffect once a land is picked. OnOpen creates the list before LoadDreamLands
        /// adds to it.
        /// </summary>
        private List<GameObject> smallEffectsList;
        /// <summary>
        /// The land passed to LoadElement; ProcedureComplete uses its name and GUID for the history
        /// text and the photo event.
        /// </summary>
        private StrangeDreamland selectedLand;
        private AudioManager audioManager;
        /// <summary>
        /// Resolves every reference by path from the form's root. Transform.Find returns null for a
        /// renamed or moved child, so the chained GetComponent then throws and every later field
        /// stays unassigned. Each land's Button, RectTransform and Image come from the same object.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_WonderfulDreamPanelCanvas = Transform.GetComponent<Canvas>();
            m_WonderfulDreamPanelAnimator = Transform.GetComponent<Animator>();
            m_CurtainRectTransform = Transform.Find("Curtain").GetComponent<RectTransform>();
            m_Curtain_leftTransform = Transform.Find("Curtain/Curtain_left").GetComponent<Transform>();
            m_curtainLeftSpriteRenderer = Transform.Find("Curtain/Curtain_left/curtainLeft").GetComponent<SpriteRenderer>();
            m_Curtain_rightTransform = Transform.Find("Curtain/Curtain_right").GetComponent<Transform>();
            m_curtainRightSpriteRenderer = Transform.Find("Curtain/Curtain_right/curtainRight").GetComponent<SpriteRenderer>();
            m_DreamLandRootRectTransform = Transform.Find("DreamLandRoot").GetComponent<RectTransform>();
            m_FirstLandButton = Transform.Find("DreamLandRoot/LandBtnRoot/FirstLand").GetComponent<Button>();
            m_FirstLandRectTransform = Transform.Find("DreamLandRoot/LandBtnRoot/FirstLand").GetComponent<RectTransform>();
            m_FirstLandImage = Transform.Find("DreamLandRoot/LandBtnRoot/FirstLand").GetComponent<Image>();
            m_FirstLandkuangImage = Transform.Find("DreamLandRoot/LandBtnRoot/FirstLand/FirstLandkuang").GetComponent<Image>();
            m_SecondLandButton = Transform.Find("DreamLandRoot/LandBtnRoot/SecondLand").GetComponent<Button>();
            m_SecondLandRectTransform = Transform.Find("DreamLandRoot/LandBtnRoot/SecondLand").GetComponent<RectTransform>();
            m_SecondLandImage = Transform.Find("DreamLandRoot/LandBtnRoot/SecondLand").GetComponent<Image>();
            m_SecondLandkuangImage = Transform.Find("DreamLandRoot/LandBtnRoot/SecondLand/SecondLandkuang").GetComponent<Image>();
            m_ThirdLandButton = Transform.Find("DreamLandRoot/LandBtnRoot/ThirdLand").GetComponent<Button>();
            m_ThirdLandRectTransform = Transform.Find("DreamLandRoot/LandBtnRoot/ThirdLand").GetComponent<RectTransform>();
            m_ThirdLandImage = Transform.Find("DreamLandRoot/LandBtnRoot/ThirdLand").GetComponent<Image>();
            m_ThirdLandkuangImage = Transform.Find("DreamLandRoot/LandBtnRoot/ThirdLand/ThirdLandkuang").GetComponent<Image>();
            m_LandLabelTextMeshProUGUI = Transform.Find("DreamLandRoot/LandLabel").GetComponent<TextMeshProUGUI>();
            m_DreamElementRootRectTransform = Transform.Find("DreamElementRoot").GetComponent<RectTransform>();
            m_ElementItem1Transform = Transform.Find("DreamElementRoot/ElementItem1").GetComponent<Transform>();
            m_ItemIcon1SpriteRenderer = Transform.Find("DreamElementRoot/ElementItem1/l1/l2/l3/l4/ItemIcon1").GetComponent<SpriteRenderer>();
            m_line1SpriteRenderer = Transform.Find("DreamElementRoot/ElementItem1/line1").GetComponent<SpriteRenderer>();
            m_ElementItem2Transform = Transform.Find("DreamElementRoot/ElementItem2").GetComponent<Transform>();
            m_ItemIcon2SpriteRenderer = Transform.Find("DreamElementRoot/ElementItem2/l1/l2/l3/l4/ItemIcon2").GetComponent<SpriteRenderer>();
            m_line2SpriteRenderer = Transform.Find("DreamElementRoot/ElementItem2/line2").GetComponent<SpriteRenderer>();
            m_ElementItem3Transform = Transform.Find("DreamElementRoot/ElementItem3").GetComponent<Transform>();
            m_ItemIcon3SpriteRenderer = Transform.Find("DreamElementRoot/ElementItem3/l1/l2/l3/l4/ItemIcon3").GetComponent<SpriteRenderer>();
            m_line3SpriteRenderer = Transform.Find("DreamElementRoot/ElementItem3/line3").GetComponent<SpriteRenderer>();
            m_ElementItem4Transform = Transform.Find("DreamElementRoot/ElementItem4").GetComponent<Transform>();
            m_ItemIcon4SpriteRenderer = Transform.Find("DreamElementRoot/ElementItem4/l1/l2/l3/l4/ItemIcon4").GetComponent<SpriteRenderer>();
            m_line4SpriteRenderer = Transform.Find("DreamElementRoot/ElementItem4/line4").GetComponent<SpriteRenderer>();
            m_ElementItem5Transform = Transform.Find("DreamElementRoot/ElementItem5").GetComponent<Transform>();
            m_ItemIcon5SpriteRenderer = Transform.Find("DreamElementRoot/ElementItem5/l1/l2/l3/l4/ItemIcon5").GetComponent<SpriteRenderer>();
            m_line5SpriteRenderer = Transform.Find("DreamElementRoot/ElementItem5/line5").GetComponent<SpriteRenderer>();
            m_ElementLabelTextMeshProUGUI = Transform.Find("DreamElementRoot/ElementBg/ElementLabel").GetComponent<TextMeshProUGUI>();
            m_ResultRootRectTransform = Transform.Find("ResultRoot").GetComponent<RectTransform>();
            m_ChoosedItemIconImage = Transform.Find("ResultRoot/ChoosedItemIcon").GetComponent<Image>();
            m_ResultLabelTextMeshProUGUI = Transform.Find("ResultRoot/ResultBg/ResultLabel").GetComponent<TextMeshProUGUI>();
            m_TitleRootRectTransform = Transform.Find("TitleRoot").GetComponent<RectTransform>();
            m_Curtain_aboveSpriteRenderer = Transform.Find("TitleRoot/Curtain_above").GetComponent<SpriteRenderer>();
            m_TitleTransform = Transform.Find("TitleRoot/Title").GetComponent<Transform>();
            m_titleIconSpriteRenderer = Transform.Find("TitleRoot/Title/titleIcon").GetComponent<SpriteRenderer>();
            m_MoonTransform = Transform.Find("TitleRoot/Moon").GetComponent<Transform>();
            m_moonSpriteRenderer = Transform.Find("TitleRoot/Moon/moon").GetComponent<SpriteRenderer>();
            m_MaskRectTransform = Transform.Find("WonderfulDreamPanelFXs/Mask").GetComponent<RectTransform>();
            m_FirstLandEffectRectTransform = Transform.Find("WonderfulDreamPanelFXs/FirstLandEffect").GetComponent<RectTransform>();
            m_SecondLandEffectRectTransform = Transform.Find("WonderfulDreamPanelFXs/SecondLandEffect").GetComponent<RectTransform>();
            m_ThirdLandEffectRectTransform = Transform.Find("WonderfulDreamPanelFXs/ThirdLandEffect").GetComponent<RectTransform>();
            m_FourthLandEffectRectTransform = Transform.Find("WonderfulDreamPanelFXs/FourthLandEffect").GetComponent<RectTransform>();
            m_MubuImage = Transform.Find("Mubu").GetComponent<Image>();
            m_MubuCanvas = Transform.Find("Mubu").GetComponent<Canvas>();
            m_MubuButton = Transform.Find("Mubu").GetComponent<Button>();
        }

        /// <summary>
        /// These sub-UI group hooks only forward to the base class.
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
        /// <summary>
        /// Runs once per form instance. The receiver registered here is removed in OnDispose under
        /// the same message name, and the animation event added in DreamStart carries that same
        /// name.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            audioManager = App.Make<AudioManager>();
            dreamDatabase= DatabaseSet.GetDatabase<StrangeDreamDatabase>();
            RegistryUIMsg();
        }

        /// <summary>
        /// Being async void, OnOpen returns as soon as StartMubuAnim first awaits, and the caller
        /// can neither await it nor catch its exceptions.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // This opening track is stopped in LoadElement when a land is picked.
            audioManager.Play(EnumDreamAudio.StrangeDreamStart);
            ResetRoot();        
            // Must exist before StartMubuAnim reaches LoadDreamLands, which adds the three small
            // effects; the capacity of three matches them.
            smallEffectsList= new List<GameObject>(3);
            await StartMubuAnim();
        }

        /// <summary>
        /// Undoes OnInit and DreamStart: it clears the animator events, removes the message
        /// receiver and passes this panel to ClearAssetsInPlace, the same owner given to the sprite
        /// loads in LoadElement and HideElement.
        /// </summary>
        public override void OnDispose()
        {
            base.OnDispose();
            AnimationHelper.ClearAnimatorAllEvents(m_WonderfulDreamPanelAnimator);
            RemoveUIMessageReceiver("EnableDreamLandBtns", EnableDreamLandBtnsReceiver);
            CustomHelper.ClearAssetsInPlace(this);
        }

        private void RegistryUIMsg()
        {
            RegisterUIMessageReceiver("EnableDreamLandBtns", EnableDreamLandBtnsReceiver);
        }
        /// <summary>
        /// Restores the layout before any choice: all three kuang frames and the curtain and title
        /// roots are shown, while the land, element and result roots are hidden. DreamStart shows
        /// the land root later.
        /// </summary>
        private void ResetRoot()
        {
            m_FirstLandkuangImage.gameObject.SetActive(true);
            m_SecondLandkuangImage.gameObject.SetActive(true);
            m_ThirdLandkuangImage.gameObject.SetActive(true);
            m_DreamElementRootRectTransform.gameObject.SetActive(false);
            m_ResultRootRectTransform.gameObject.SetActive(false);
            m_CurtainRectTransform.gameObject.SetActive(true);
            m_DreamLandRootRectTransform.gameObject.SetActive(false);
            m_TitleRootRectTransform.gameObject.SetActive(true);
        }
        /// <summary>
        /// 设置渲染层级
        /// </summary>
        /// <param name="target"></param>
        private void SetSortingOrder(int target)
        {
            // Sprite renderers are not ordered by the panel canvas, so each layer gets an explicit
            // order relative to target: lines at target, icons at +1, curtains at +3, moon at +4,
            // title icon at +5, upper curtain at +6 and the Mubu canvas at +7. For example, with
            // the panel canvas at 10, StartMubuAnim passes 11, so icons draw at 12 above their
            // lines at 11, and the Mubu canvas at 18 covers everything set here.
            m_line1SpriteRenderer.sortingOrder = target;
            m_line2SpriteRenderer.sortingOrder = target;
            m_line3SpriteRenderer.sortingOrder = target;
            m_line4SpriteRenderer.sortingOrder = target;
            m_line5SpriteRenderer.sortingOrder = target;
            m_ItemIcon1SpriteRenderer.sortingOrder = target + 1;
            m_ItemIcon2SpriteRenderer.sortingOrder = target + 1;
            m_ItemIcon3SpriteRenderer.sortingOrder = target + 1;
            m_ItemIcon4SpriteRenderer.sortingOrder = target + 1;
            m_ItemIcon5SpriteRenderer.sortingOrder = target + 1;
            m_curtainLeftSpriteRenderer.sortingOrder = target + 3;
            m_curtainRightSpriteRenderer.sortingOrder = target + 3;
            m_titleIconSpriteRenderer.sortingOrder = target + 5;
            m_Curtain_aboveSpriteRenderer.sortingOrder = target + 6;
            m_moonSpriteRenderer.sortingOrder = target + 4;
            m_MubuCanvas.sortingOrder = target + 7;
        }

        /// <summary>
        /// Lifts the sprite layers above the panel canvas and waits until the three lands and their
        /// small effects are loaded. After a 0.9 s pause it shows the Mubu tap prompt and starts
        /// the opening animation.
        /// </summary>
        private async UniTask StartMubuAnim()
        {
            SetSortingOrder(m_WonderfulDreamPanelCanvas.sortingOrder + 1);
            await LoadDreamLands();
            // Until an icon is clicked in this opening, ProcedureComplete has no lot to act on.
            curChooseDreamLot = null;
            Debug.Log("开始幕布动画");
            await UniTask.Delay(TimeSpan.FromSeconds(0.9f));
            // Activating the button object also shows the Mubu image on the same object. The first
            // tap hides that whole object, which uncovers the land buttons.
            m_MubuButton.gameObject.SetActive(true);
            
            m_MubuButton.transform.Find("Tip/Label").GetComponent<TextMeshProUGUI>().text= "选择梦境点击进入";
            DreamStart();
            m_MubuButton.onClick.RemoveAllListeners();
            m_MubuButton.AddListenerWithAudio(()=> {
                m_MubuImage.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Attaches an animation event named "EnableDreamLandBtns" to the opening clip at the point
        /// AnimationHelper names Fifth. It then enables the animator and shows the land root. The
        /// event name matches the UI message registered in OnInit.
        /// </summary>
        private void DreamStart()
        {
            var animationClip = m_WonderfulDreamPanelAnimator.GetClip("WonderfulDream_Start");
            m_WonderfulDreamPanelAnimator.MakeAnimEventAvaliable();
            animationClip.CustomAddEvent("EnableDreamLandBtns", AnimationHelper.AnimEventTime.Fifth);
            Debug.Log("开始梦境第一阶段动画");
            m_WonderfulDreamPanelAnimator.enabled= true;
            m_DreamLandRootRectTransform.gameObject.SetActive(true);
        }

        /// <summary>
        /// Toggles only the Button components, not their objects, so the lands stay visible but
        /// ignore clicks.
        /// </summary>
        private void SetLandsBtnState(bool canInter)
        {
            m_FirstLandButton.enabled= canInter;
            m_SecondLandButton.enabled= canInter;
            m_ThirdLandButton.enabled= canInter;
        }
        /// <summary>
        /// 加载梦境场景
        /// </summary>
        /// <returns></returns>
        private async UniTask LoadDreamLands()
        {
            // Indexes 0 to 2 are read below, so the database must return at least three lands.
            var lands= dreamDatabase.GetDreamlands(3);
            m_LandLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[WonderFulDream.LandLabel]");
            // Resets the accumulated text on each opening; LoadElement and HideElement append to
            // it.
            hisStr = CoreMain.Loc.GS("[WonderFulDream.LandLabel]");
            //1
            if (lands[0].Background != null)
            {
                // The land's background goes into the button material's "_ScreenTex" property. A
                // land with no background leaves the material's current texture in place.
                m_FirstLandImage.material.SetTexture("_ScreenTex", lands[0].Background);
            }

            // Removing earlier listeners first stops a reopened panel from stacking a second
            // DoFillAnim on the same button.
            m_FirstLandButton.onClick.RemoveAllListeners();
            m_FirstLandButton.AddListenerWithAudio(() =>
            {
                DoFillAnim(m_FirstLandRectTransform, lands[0]);
            });
            //2
            if (lands[1].Background != null)
            {
                m_SecondLandImage.material.SetTexture("_ScreenTex", lands[1].Background);
            }

            m_SecondLandButton.onClick.RemoveAllListeners();
            m_SecondLandButton.AddListenerWithAudio(() =>
            {
                DoFillAnim(m_SecondLandRectTransform, lands[1]);
            });

            //3
            if (lands[2].Background != null)
            {
                m_ThirdLandImage.material.SetTexture("_ScreenTex", lands[2].Background);
            }

            m_ThirdLandButton.onClick.RemoveAllListeners();
            m_ThirdLandButton.AddListenerWithAudio(() =>
            {
                DoFillAnim(m_ThirdLandRectTransform, lands[2]);
            });

            // The three small effect prefabs load concurrently under their land buttons, with
            // paths built from each land's Tag; a Tag of "Nature" gives
            // ".../WonderfulDreamPanelFXs_NatureSmall.prefab". trackHandle is true, so
            // CloseAllSmallEffect can free the instances with ReleaseInstance. The method returns
            // only after all three exist.
            var res = await UniTask.WhenAll(Addressables.InstantiateAsync($"Assets/Resource/Prefabs/InGameLoadEffects/WonderfulDreamPanelFXs_{lands[0].Tag}Small.prefab", m_FirstLandRectTransform, false, true).ToUniTask(),
                Addressables.InstantiateAsync($"Assets/Resource/Prefabs/InGameLoadEffects/WonderfulDreamPanelFXs_{lands[1].Tag}Small.prefab", m_SecondLandRectTransform, false, true).ToUniTask(),
                Addressables.InstantiateAsync($"Assets/Resource/Prefabs/InGameLoadEffects/WonderfulDreamPanelFXs_{lands[2].Tag}Small.prefab", m_ThirdLandRectTransform, false, true).ToUniTask());
            var firstEffect = res.Item1;
            var secondEffect= res.Item2;
            var thirdEffect= res.Item3;
            smallEffectsList.Add(firstEffect);
            smallEffectsList.Add(secondEffect);
            smallEffectsList.Add(thirdEffect);
        }
        /// <summary>
        /// 清空小界面动效
        /// </summary>
        private void CloseAllSmallEffect()
        {
            // Each instance came from a tracked Addressables.InstantiateAsync, so ReleaseInstance
            // destroys it and drops its load reference. Clearing the list afterwards keeps the
            // same instances from being released twice.
            foreach (var oobj in smallEffectsList)
            {
                Addressables.ReleaseInstance(oobj);
            }
            Debug.Log("清空小特效");
            smallEffectsList.Clear();
        }

        /// <summary>
        /// Commits a land choice. It drops the small effects, locks the land buttons and prepares
        /// the element step. It then keeps only the chosen land's button visible with its kuang
        /// frame hidden, and stretches that land's anchors to (0,0)-(1,1) over 0.15 s so it fills
        /// its parent. The element slots appear only when that stretch finishes.
        /// </summary>
        private void DoFillAnim(RectTransform rect, StrangeDreamland land)
        {
            CloseAllSmallEffect();
            SetLandsBtnState(false);
            LoadElement(land);
            m_LandLabelTextMeshProUGUI.gameObject.SetActive(false);
            m_DreamLandRootRectTransform.Find("LandLabelBg").gameObject.SetActive(false);
            // The comparison is by reference; for a rect passed from LoadDreamLands exactly one of
            // these three is true, and the kuang lines below apply the inverse.
            m_FirstLandButton.gameObject.SetActive(rect == m_FirstLandRectTransform);
            m_SecondLandButton.gameObject.SetActive(rect == m_SecondLandRectTransform);
            m_ThirdLandButton.gameObject.SetActive(rect == m_ThirdLandRectTransform);
            m_FirstLandkuangImage.gameObject.SetActive(rect != m_FirstLandRectTransform);
            m_SecondLandkuangImage.gameObject.SetActive(rect != m_SecondLandRectTransform);
            m_ThirdLandkuangImage.gameObject.SetActive(rect != m_ThirdLandRectTransform);

            // Both anchor tweens last 0.15 s, so the OnComplete on the min tween marks the end of
            // the whole fill.
            rect.DOAnchorMax(Vector2.one, 0.15f).SetEase(Ease.Linear);
            rect.DOAnchorMin(Vector2.zero, 0.15f).SetEase(Ease.Linear).OnComplete(() =>
            {
                Debug.Log("填充动画完成");
                DisPlayElement();
                
            });
        }
        /// <summary>
        /// 加载元素页面
        /// </summary>
        private void LoadElement(StrangeDreamland land)
        {
            // Swaps the opening track for the land's own music.
            audioManager.Stop(EnumDreamAudio.StrangeDreamStart);
            audioManager.Play(land.MusicAudioType);
            selectedLand = land;
            // The localized format receives the land name as its first argument.
            m_ElementLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[WonderfulDreamUIGroupLogic.youAreInPlaceFormat]"), land.Name);
            SetLabelColor(land);
            //加载特效
            PlayCurLandEffect(land);

            hisStr += m_ElementLabelTextMeshProUGUI.text;
            // Yields the lots shown in the slots; LoadElement expects four or five of them.
            var dreamLots = GetDreamLots(land);

            // Entry i of ItemIcons and entry i of elementIns must refer to the same slot, because
            // clicking icon i hides elementIns[i].
            List<SpriteRenderer> ItemIcons = new List<SpriteRenderer>();
            ItemIcons.Add(m_ItemIcon1SpriteRenderer);
            ItemIcons.Add(m_ItemIcon2SpriteRenderer);
            ItemIcons.Add(m_ItemIcon3SpriteRenderer);
            ItemIcons.Add(m_ItemIcon4SpriteRenderer);
            ItemIcons.Add(m_ItemIcon5SpriteRenderer);

            List<Transform> elementIns = new List<Transform>();
            elementIns.Add(m_ElementItem1Transform);
            elementIns.Add(m_ElementItem2Transform);
            elementIns.Add(m_ElementItem3Transform);
            elementIns.Add(m_ElementItem4Transform);
            elementIns.Add(m_ElementItem5Transform);

            // With four lots, one random slot is switched off. Its icon is dropped from ItemIcons
            // and its transform moved to the end of elementIns, so the first four entries of both
            // lists still line up. For example, if int1 is 2, ItemIcons keeps icons 1, 3, 4, 5 and
            // elementIns becomes items 1, 3, 4, 5, 2, so the second lot goes to slot 3.
            if (dreamLots.Count == 4)
            {
                // int1 is used both in the child name ElementItem{int1} and, minus one, as an
                // index into the five-entry lists.
                var int1 = App.Make<IFixedRandom>().Range(1, 5);
                m_DreamElementRootRectTransform.transform.Find($"ElementItem{int1}").gameObject.SetActive(false); 
                ItemIcons.RemoveAt(int1 - 1);

                var ele = elementIns[int1 - 1];
                elementIns.RemoveAt(int1 - 1);

                elementIns.Add(ele);
            }

            // The Mubu object becomes a tap prompt again; a single tap hides it and makes the
            // icons clickable.
            m_MubuButton.gameObject.SetActive(true);
            m_MubuButton.transform.Find("Tip/Label").GetComponent<TextMeshProUGUI>().text = "请点击想要的物品";
            m_MubuButton.onClick.RemoveAllListeners();
            // On the tap the Mubu image is hidden at alpha 0, the icons are reloaded and one click
            // handler is attached per icon. The for variable i is shared by all iterations, so
            // index and dreamLot are copied for each handler.
            m_MubuButton.AddListenerWithAudio(() =>
            {
                m_MubuImage.gameObject.SetActive(false);
                m_MubuImage.SetColorAlpha(0);
                for (int i = 0; i < dreamLots.Count; i++)
                {
                    int index = i;
                    var dreamLot = dreamLots[i];
                    CustomHelper.Load2SpriteRender(dreamLot.Icon, ItemIcons[i], this, true);

                    GameObject iconObject = ItemIcons[i].gameObject;
                    iconObject.AddSprite2DClickEvent(() =>
                    {
                        audioManager.Play(EnumDreamAudio.StrangeDreamClick);
                        // The first click clears this icon's own handler, and the ForEach below
                        // removes the click events from every icon, so only one lot can be chosen.
                        iconObject.GetComponent<Sprite2DEvent>().OnMouSeDown = null;
                        Debug.Log(dreamLot.Name + "点击");
                        HideElement(dreamLot, elementIns, index);
                        ItemIcons.ForEach(o =>
                        {
                            o.gameObject.RemoveSprite2DClickEvent();
                        });
                    });
                }
            });

            // Icons load immediately so they are visible while the slots move in, before the Mubu
            // tap; the tap loads them again.
            for (int i = 0; i < dreamLots.Count; i++)
            {
                CustomHelper.Load2SpriteRender(dreamLots[i].Icon, ItemIcons[i], this, true);
                GameObject iconObject = ItemIcons[i].gameObject;
            }
        }

        private void SetLabelColor(StrangeDreamland land)
        {
            // Both label colours come from the land record.
            m_ElementLabelTextMeshProUGUI.color = land.ElementLableColor;
            m_ResultLabelTextMeshProUGUI.color= land.ResultLableColor;
        }

        private void DisPlayElement()
        {
            // Runs when the fill tween completes. Each slot and the moon move to fixed local Y
            // positions over 1 s, and DoHideAnim later sends the same slots higher to their exit
            // positions; slot 1 goes from 517 to 1331.
            m_DreamElementRootRectTransform.gameObject.SetActive(true);
            m_ElementItem1Transform.DOLocalMoveY(517, 1f).SetEase(Ease.Linear);
            m_ElementItem2Transform.DOLocalMoveY(261, 1f).SetEase(Ease.Linear);
            m_ElementItem3Transform.DOLocalMoveY(247, 1f).SetEase(Ease.Linear);
            m_ElementItem4Transform.DOLocalMoveY(418, 1f).SetEase(Ease.Linear);
            m_ElementItem5Transform.DOLocalMoveY(440, 1f).SetEase(Ease.Linear);
            m_MoonTransform.DOLocalMoveY(997, 1f).SetEase(Ease.Linear);
        }

        private void HideElement(StrangeDreamLots dreamLot, List<Transform> elements,int index)
        {
            // Records the chosen lot and fills in the result text and icon, then sends the
            // elements away. The chosen one first dips 50 units over 0.3 s and then exits with
            // ShowResult as its completion, while the others exit at once. elements is the list
            // the click handlers captured; the chosen entry is removed from it first so the loop
            // does not send it off twice.
            curChooseDreamLot = dreamLot;
            m_ResultLabelTextMeshProUGUI.text = dreamLot.Content;
            hisStr += dreamLot.Content;
            // The icon load is started without awaiting; ShowResult fades the image in later.
            CustomHelper.LoadSprite(dreamLot.Icon, m_ChoosedItemIconImage, null, null, default, this).Forget();
            var delayIns = elements[index];
            elements.Remove(delayIns);
            delayIns.DOLocalMoveY(delayIns.localPosition.y - 50, 0.3f)
                    .SetEase(Ease.OutQuart)
                    .OnComplete(() =>
                    {
                        DoHideAnim(delayIns, 0.3f, ShowResult);
                    });
            foreach (var ele in elements)
            {
                DoHideAnim(ele, 1);
            }
            // The element label fades over 0.3 s, after which it and its parent background are
            // hidden.
            m_ElementLabelTextMeshProUGUI.DOFade(0, 0.3f).SetEase(Ease.Linear).OnComplete(() =>
            {
                m_ElementLabelTextMeshProUGUI.gameObject.SetActive(false);
                m_ElementLabelTextMeshProUGUI.transform.parent.gameObject.SetActive(false);
            });
        }

        private void DoHideAnim(Transform element,float time,Action callback=null)
        {
            // Finds the slot by reference and tweens it to its fixed exit height with an InCirc
            // ease: slot 1 over 1 s, slots 2 to 5 over 0.5 s. The callback is attached only when
            // one is given. A transform that is none of the five slots is left where it is, and
            // its callback is never called.
            if (element == m_ElementItem1Transform)
            {
                var tweener=   m_ElementItem1Transform.DOLocalMoveY(1331, 1f).SetEase(Ease.InCirc);
                if (callback != null)
                {
                    tweener.OnComplete(() =>
                    {
                        callback?.Invoke();
                    });
                }
                    
                return;
            }
            if (element == m_ElementItem2Transform)
            {
                var tweener = m_ElementItem2Transform.DOLocalMoveY(1075, 0.5f).SetEase(Ease.InCirc);
                if (callback != null)
                {
                    tweener.OnComplete(() =>
                    {
                        callback?.Invoke();
                    });
                }
                return;
            }
            if (element == m_ElementItem3Transform)
            {
                var tweener = m_ElementItem3Transform.DOLocalMoveY(1061, 0.5f).SetEase(Ease.InCirc);
                if (callback != null)
                {
                    tweener.OnComplete(() =>
                    {
                        callback?.Invoke();
                    });
                }
                return;
            }
            if (element == m_ElementItem4Transform)
            {
                var tweener = m_ElementItem4Transform.DOLocalMoveY(1232, 0.5f).SetEase(Ease.InCirc);
                if (callback != null)
                {
                    tweener.OnComplete(() =>
                    {
                        callback?.Invoke();
                    });
                }
                return;
            }
            if (element == m_ElementItem5Transform)
            {
                var tweener = m_ElementItem5Transform.DOLocalMoveY(1248, 0.5f).SetEase(Ease.InCirc);
                if (callback != null)
                {
                    tweener.OnComplete(() =>
                    {
                        callback?.Invoke();
                    });
                }
                return;
            }
        }

        private void ShowResult()
        {
            // Runs once the chosen slot has left. It fades the result icon and label to full over
            // 0.5 s and, when the label fade ends, arms the full-screen tap that finishes the
            // flow.
            m_ResultRootRectTransform.gameObject.SetActive(true);
            m_ChoosedItemIconImage.DOFade(1, 0.5f).SetEase(Ease.Linear);
            m_ResultLabelTextMeshProUGUI.DOFade(1, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
            {
                MakeAllScreenClick(() =>
                {
                    ProcedureComplete();
                });
            });
        }

        private List<StrangeDreamLots> GetDreamLots(StrangeDreamland dreamland)
        {
            // Mixes lots from the chosen land, in a count given by Range(3,4), with lots from all
            // other lands, in a count given by Range(1,2). Union drops duplicates, so the total is
            // the sum of both picks minus any overlap. With four own lots and two others the list
            // holds six, and one random entry is removed to fit the five slots; LoadElement
            // handles a list of four by hiding a slot.
            var thisALands= dreamland.DreamLots.GetRandomSpecificNumElement(App.Make<IFixedRandom>().Range(3,4));
            var thisBLands= dreamDatabase.GetOtherAllDreamLots(dreamland).GetRandomSpecificNumElement(App.Make<IFixedRandom>().Range(1, 2));
            List<StrangeDreamLots> randomIDs = thisALands.Union(thisBLands).ToList();
            if(randomIDs .Count==6)
            {
                randomIDs.RemoveAt(App.Make<IFixedRandom>().Range(0, 5));
            }
            return randomIDs;
        }

        private void ProcedureComplete()
        {
            // The lot is copied into a local before the transition, which makes this return when
            // no icon was chosen.
            var selectLot = curChooseDreamLot;
            if (selectLot == null)
            {
                return;
            }
            // One callback hides the land effect and closes and releases this panel. The other
            // applies the lot to the player, calls PlayBGMusic(false), adds a history line and
            // raises the photo and hide events.
            TransitonHelper.PlayTransition(TransitonHelper.EnumTransitonEffect.Fade1,null,oldBg=> { 
                curLandEffect.SetActive(false);
                CoreHotFix.UI.Close(this);
                CoreHotFix.UI.Release(this);
            },bg=> {
                DreamResult(selectLot);
                // The dreamland is looked up from the lot itself, while the history text and the
                // photo event use selectedLand.
                var dreamland= DatabaseSet.GetDatabase<StrangeDreamDatabase>().FindDreamLand(selectLot);
                audioManager.PlayBGMusic(false);
                // The history text is formatted with the land name, the lot name and the lot
                // content. The last argument joins the dreamland GUID and the lot GUID with "%".
                Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[WonderFulDream.HistoryRecord]"),selectedLand.Name , selectLot.Name, selectLot.Content), EnumDecsribeStyle.Normal, EnumStickersUse.UseFishingTool,dreamland.GUID+"%"+selectLot.GUID);
                App.Make<CatLib.EventDispatcher.IEventDispatcher>().Raise(PhotoHelper.TakeDeathReviewPhotoEvent, new ReviewUserData(EnumDeathReviewPoint.KnowledgeAdding, selectedLand.Name, selectedLand.GUID));
                App.Make<CatLib.EventDispatcher.IEventDispatcher>().Raise(SecondLife.Systems.LifeSpecialSystem.HideStrangeDream);
            }).Forget();            
        }

        private void MakeAllScreenClick(Action action)
        {
            // Shows the Mubu image without its tip, so the whole screen catches the next tap.
            m_MubuButton.transform.Find("Tip").gameObject.SetActive(false);
            m_MubuImage.gameObject.SetActive(true);
            
            m_MubuButton.onClick.RemoveAllListeners();
            // The listener removes itself before running the action, so each arming triggers the
            // action once; hiding the Mubu object then removes the tap target.
            m_MubuButton.AddListenerWithAudio(()=> { 
                m_MubuButton.onClick.RemoveAllListeners();
                action?.Invoke();
                m_MubuImage.gameObject.SetActive(false);
            });
        }

        private void DreamResult(StrangeDreamLots dreamLots)
        {
            // A lot with no Results still gets its history entry in ProcedureComplete but is not
            // passed to the player.
            if(dreamLots.Results== null)
            { 
                return;
            }
            LifePlayer.SelfPlayer.SelectDreamLots(dreamLots);
        }

        private void PlayCurLandEffect(StrangeDreamland land)
        {
            // Shows the mask and the full-screen effect for the land's Tag. "Desert" and any tag
            // not listed share the SecondLandEffect object, and the effect fields do not follow
            // the land order: Nature uses the first, FutureCity the third and Clouds the fourth.
            m_MaskRectTransform.gameObject.SetActive(true);
            switch (land.Tag)
            {
                case "Clouds":
                    curLandEffect = m_FourthLandEffectRectTransform.gameObject;
                    break;
                case "FutureCity":
                    curLandEffect = m_ThirdLandEffectRectTransform.gameObject;
                    break;
                case "Nature":
                    curLandEffect = m_FirstLandEffectRectTransform.gameObject;
                    break;
                case "Desert":
                default:
                    curLandEffect = m_SecondLandEffectRectTransform.gameObject;
                    break;
            }
            curLandEffect.SetActive(true);
        }

        private void EnableDreamLandBtnsReceiver(object data)
        {
            // Receiver for the "EnableDreamLandBtns" message registered in OnInit. It ignores data
            // and only re-enables the three land Button components.
            Debug.Log("开启梦境点击");
            SetLandsBtnState(true);
        }
    }
}
