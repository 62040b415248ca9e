/*
 * Binds each widget of the card collection panel to a field by looking up a fixed child path under
 * the form's Transform, and exposes each one through a read-only property. InstallField must run
 * first. It creates the two sub-groups and fills every widget field, which the lifecycle methods
 * below and the panel logic in the other partial file then use. InitSubUIGroup, UpdateSubUIGroup,
 * OpenSubUIGroup and DisposeSubUIGroup each call their base version first, then forward the same
 * step to the info-window group and then the sell-window group. The paths mirror the prefab
 * hierarchy, so renaming or moving a child in the prefab breaks the matching lookup.
 */
namespace HotFixUIForm
{
    using UnityEngine;
    using UnityEngine.UI;
    using Wingjoy.Framework.Runtime.HotFix.UI;
    using UIGroup = HotFixUIForm.GameCardCollectPanelNS;
    using TMPro;

    /// <summary>
    /// 自动生成 GameCardCollectPanel 的字段类。
    /// </summary>
    public partial class GameCardCollectPanel : UIFormBase
    {
#pragma warning disable 0414
        [SerializeField]
        private UIGroup.GameCardInfoWindowUIGroup m_GameCardInfoWindowUIGroup  = null;


        /// <summary>
        /// The batch-sell button in the other partial opens this group. In every lifecycle method
        /// below it is handled after the info-window group.
        /// </summary>
        [SerializeField]
        private UIGroup.SellWindowUIGroup m_SellWindowUIGroup  = null;


        /// <summary>
        /// These tab toggles are found under the Tab child. Each has Yes and No children, which the
        /// change handlers show and hide to mirror the toggle's on state.
        /// </summary>
        [SerializeField]
        private Toggle m_AllToggle  = null;


        [SerializeField]
        private Toggle m_HeroToggle  = null;


        [SerializeField]
        private Toggle m_EquipToggle  = null;


        [SerializeField]
        private Toggle m_PropToggle  = null;


        [SerializeField]
        private Toggle m_RecruitmentToggle  = null;


        [SerializeField]
        private Toggle m_TaskToggle  = null;


        /// <summary>
        /// LoadCards writes the current filter's description here. It writes the collected-kind
        /// count over the total into ProgressLabel and passes their ratio to the fill image.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI m_ProgressDescTextMeshProUGUI  = null;


        [SerializeField]
        private Image m_FillImage  = null;


        [SerializeField]
        private TextMeshProUGUI m_ProgressLabelTextMeshProUGUI  = null;


        /// <summary>
        /// LoadCards writes the number of held cards here, shown against the literal 30.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI m_ContainDescTextMeshProUGUI  = null;


        /// <summary>
        /// Spawner shows this button whenever any card is held, whatever tab is selected. Clicking
        /// it opens the sell window.
        /// </summary>
        [SerializeField]
        private Button m_BatchSellButton  = null;


        /// <summary>
        /// Spawner clears this ScrollRect's content, then loads one card view per filtered item
        /// into it.
        /// </summary>
        [SerializeField]
        private ScrollRect m_ScrollScrollRect  = null;


        /// <summary>
        /// Spawner shows this only when the filtered list is empty.
        /// </summary>
        [SerializeField]
        private Image m_EmptyTagImage  = null;


        [SerializeField]
        private Button m_GoToCardStoreButton  = null;


        [SerializeField]
        private Button m_ReturnButton  = null;


        /// <summary>
        /// These nodes under temp are bound like any other widget. DialogPrefab is also handed out
        /// through GetDialogPrefab in the other partial.
        /// </summary>
        [SerializeField]
        private Button m_PrefabButton  = null;


        [SerializeField]
        private RectTransform m_DialogPrefabRectTransform  = null;


        [SerializeField]
        private Button m_HelpButton  = null;


        [SerializeField]
        private RectTransform m_TopInfoRootRectTransform  = null;


        /// <summary>
        /// The card texts, the standby tag and the sell and cancel buttons all sit under
        /// temp/DialogPrefab, and this file only binds them.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI m_CardNameTextMeshProUGUI  = null;


        [SerializeField]
        private TextMeshProUGUI m_CardTypeTextMeshProUGUI  = null;


        [SerializeField]
        private TextMeshProUGUI m_CardRarityTextMeshProUGUI  = null;


        [SerializeField]
        private TextMeshProUGUI m_DescTextMeshProUGUI  = null;


        [SerializeField]
        private Image m_StandbyTagImage  = null;


        [SerializeField]
        private TextMeshProUGUI m_CurEffectDescTextMeshProUGUI  = null;


        [SerializeField]
        private Button m_SellButton  = null;


        [SerializeField]
        private TextMeshProUGUI m_SellLabelTextMeshProUGUI  = null;


        [SerializeField]
        private Button m_CancelButton  = null;
#pragma warning restore 0414

        /// <summary>
        /// 获取 属性GameCardInfoWindowUIGroup所指向的对象。
        /// </summary>
        public UIGroup.GameCardInfoWindowUIGroup GameCardInfoWindowUIGroup
        {
            // Every property below is a plain getter over its field, so each one returns null
            // until InstallField has run.
            get
            {
                return m_GameCardInfoWindowUIGroup;
            }
        }
        /// <summary>
        /// 获取 属性SellWindowUIGroup所指向的对象。
        /// </summary>
        public UIGroup.SellWindowUIGroup SellWindowUIGroup
        {
            get
            {
                return m_SellWindowUIGroup;
            }
        }
        /// <summary>
        /// 获取 属性AllToggle所指向的对象。
        /// </summary>
        public Toggle AllToggle
        {
            get
            {
                return m_AllToggle;
            }
        }
        /// <summary>
        /// 获取 属性HeroToggle所指向的对象。
        /// </summary>
        public Toggle HeroToggle
        {
            get
            {
                return m_HeroToggle;
            }
        }
        /// <summary>
        /// 获取 属性EquipToggle所指向的对象。
        /// </summary>
        public Toggle EquipToggle
        {
            get
            {
                return m_EquipToggle;
            }
        }
        /// <summary>
        /// 获取 属性PropToggle所指向的对象。
        /// </summary>
        public Toggle PropToggle
        {
            get
            {
                return m_PropToggle;
            }
        }
        /// <summary>
        /// 获取 属性RecruitmentToggle所指向的对象。
        /// </summary>
        public Toggle RecruitmentToggle
        {
            get
            {
                return m_RecruitmentToggle;
            }
        }
        /// <summary>
        /// 获取 属性TaskToggle所指向的对象。
        /// </summary>
        public Toggle TaskToggle
        {
            get
            {
                return m_TaskToggle;
            }
        }
        /// <summary>
        /// 获取 属性ProgressDescTextMeshProUGUI所指向的对象。
        /// </summary>
        public TextMeshProUGUI ProgressDescTextMeshProUGUI
        {
            get
            {
                return m_ProgressDescTextMeshProUGUI;
            }
        }
        /// <summary>
        /// 获取 属性FillImage所指向的对象。
        /// </summary>
        public Image FillImage
        {
            get
            {
                return m_FillImage;
            }
        }
        /// <summary>
        /// 获取 属性ProgressLabelTextMeshProUGUI所指向的对象。
        /// </summary>
        public TextMeshProUGUI ProgressLabelTextMeshProUGUI
        {
            get
            {
                return m_ProgressLabelTextMeshProUGUI;
            }
        }
        /// <summary>
        /// 获取 属性ContainDescTextMeshProUGUI所指向的对象。
        /// </summary>
        public TextMeshProUGUI ContainDescTextMeshProUGUI
        {
            get
            {
                return m_ContainDescTextMeshProUGUI;
            }
        }
        /// <summary>
        /// 获取 属性BatchSellButton所指向的对象。
        /// </summary>
        public Button BatchSellButton
        {
            get
            {
                return m_BatchSellButton;
            }
        }
        /// <summary>
        /// 获取 属性ScrollScrollRect所指向的对象。
        /// </summary>
        public ScrollRect ScrollScrollRect
        {
            get
            {
                return m_ScrollScrollRect;
            }
        }
        /// <summary>
        /// 获取 属性EmptyTagImage所指向的对象。
        /// </summary>
        public Image EmptyTagImage
        {
            get
            {
                return m_EmptyTagImage;
            }
        }
        /// <summary>
        /// 获取 属性GoToCardStoreButton所指向的对象。
        /// </summary>
        public Button GoToCardStoreButton
        {
            get
            {
                return m_GoToCardStoreButton;
            }
        }
        /// <summary>
        /// 获取 属性ReturnButton所指向的对象。
        /// </summary>
        public Button ReturnButton
        {
            get
            {
                return m_ReturnButton;
            }
        }
        /// <summary>
        /// 获取 属性PrefabButton所指向的对象。
        /// </summary>
        public Button PrefabButton
        {
            get
            {
                return m_PrefabButton;
            }
        }
        /// <summary>
        /// 获取 属性DialogPrefabRectTransform所指向的对象。
        /// </summary>
        public RectTransform DialogPrefabRectTransform
        {
            get
            {
                return m_DialogPrefabRectTransform;
            }
        }
        /// <summary>
        /// 获取 属性HelpButton所指向的对象。
        /// </summary>
        public Button HelpButton
        {
            get
            {
                return m_HelpButton;
            }
        }
        /// <summary>
        /// 获取 属性TopInfoRootRectTransform所指向的对象。
        /// </summary>
        public RectTransform TopInfoRootRectTransform
        {
            get
            {
                return m_TopInfoRootRectTransform;
            }
        }
        /// <summary>
        /// 获取 属性CardNameTextMeshProUGUI所指向的对象。
        /// </summary>
        public TextMeshProUGUI CardNameTextMeshProUGUI
        {
            get
            {
                return m_CardNameTextMeshProUGUI;
            }
        }
        /// <summary>
        /// 获取 属性CardTypeTextMeshProUGUI所指向的对象。
        /// </summary>
        public TextMeshProUGUI CardTypeTextMeshProUGUI
        {
            get
            {
                return m_CardTypeTextMeshProUGUI;
            }
        }
        /// <summary>
        /// 获取 属性CardRarityTextMeshProUGUI所指向的对象。
        /// </summary>
        public TextMeshProUGUI CardRarityTextMeshProUGUI
        {
            get
            {
                return m_CardRarityTextMeshProUGUI;
            }
        }
        /// <summary>
        /// 获取 属性DescTextMeshProUGUI所指向的对象。
        /// </summary>
        public TextMeshProUGUI DescTextMeshProUGUI
        {
            get
            {
                return m_DescTextMeshProUGUI;
            }
        }
        /// <summary>
        /// 获取 属性StandbyTagImage所指向的对象。
        /// </summary>
        public Image StandbyTagImage
        {
            get
            {
                return m_StandbyTagImage;
            }
        }
        /// <summary>
        /// 获取 属性CurEffectDescTextMeshProUGUI所指向的对象。
        /// </summary>
        public TextMeshProUGUI CurEffectDescTextMeshProUGUI
        {
            get
            {
                return m_CurEffectDescTextMeshProUGUI;
            }
        }
        /// <summary>
        /// 获取 属性SellButton所指向的对象。
        /// </summary>
        public Button SellButton
        {
            get
            {
                return m_SellButton;
            }
        }
        /// <summary>
        /// 获取 属性SellLabelTextMeshProUGUI所指向的对象。
        /// </summary>
        public TextMeshProUGUI SellLabelTextMeshProUGUI
        {
            get
            {
                return m_SellLabelTextMeshProUGUI;
            }
        }
        /// <summary>
        /// 获取 属性CancelButton所指向的对象。
        /// </summary>
        public Button CancelButton
        {
            get
            {
                return m_CancelButton;
            }
        }

        /// <summary>
        /// 安装渲染组。
        /// </summary>
        public override void InstallField()
        {
            // The base binding runs first. Then every field is assigned from a path relative to
            // this form's Transform, resolved once.
            base.InstallField();
            // Each sub-group is created, bound to its child object and then given this panel as
            // parent. Transform.Find returns null for a missing child, so a renamed
            // GameCardInfoWindow or SellWindow throws here on .gameObject.
            m_GameCardInfoWindowUIGroup = new UIGroup.GameCardInfoWindowUIGroup();
            m_GameCardInfoWindowUIGroup.BindGameObject(Transform.Find("GameCardInfoWindow").gameObject);
            m_GameCardInfoWindowUIGroup.BindParent(this);
            m_SellWindowUIGroup = new UIGroup.SellWindowUIGroup();
            m_SellWindowUIGroup.BindGameObject(Transform.Find("SellWindow").gameObject);
            m_SellWindowUIGroup.BindParent(this);
            // GetComponent returns null when the component type is absent. That failure does not
            // show here; it appears later as a null reference wherever the field is used.
            m_AllToggle = Transform.Find("Tab/All").GetComponent<Toggle>();
            m_HeroToggle = Transform.Find("Tab/Hero").GetComponent<Toggle>();
            m_EquipToggle = Transform.Find("Tab/Equip").GetComponent<Toggle>();
            m_PropToggle = Transform.Find("Tab/Prop").GetComponent<Toggle>();
            m_RecruitmentToggle = Transform.Find("Tab/Recruitment").GetComponent<Toggle>();
            m_TaskToggle = Transform.Find("Tab/Task").GetComponent<Toggle>();
            // Everything under Kuang belongs to the list area: the progress bar, the capacity tag,
            // batch sell, the scroll view and the empty tag.
            m_ProgressDescTextMeshProUGUI = Transform.Find("Kuang/ProgressContainer/ProgressDesc").GetComponent<TextMeshProUGUI>();
            m_FillImage = Transform.Find("Kuang/ProgressContainer/Progress/Fill").GetComponent<Image>();
            // ProgressLabel is nested inside Fill, so its path includes the Fill segment and the
            // label is laid out within the bar's fill object.
            m_ProgressLabelTextMeshProUGUI = Transform.Find("Kuang/ProgressContainer/Progress/Fill/ProgressLabel").GetComponent<TextMeshProUGUI>();
            m_ContainDescTextMeshProUGUI = Transform.Find("Kuang/ContainTag/ContainDesc").GetComponent<TextMeshProUGUI>();
            m_BatchSellButton = Transform.Find("Kuang/BatchSell").GetComponent<Button>();
            m_ScrollScrollRect = Transform.Find("Kuang/EffectMask/Scroll").GetComponent<ScrollRect>();
            m_EmptyTagImage = Transform.Find("Kuang/EmptyTag").GetComponent<Image>();
            // GoToCardStore is a child of EmptyTag. When Spawner deactivates the empty tag's
            // object, the store button is hidden with it.
            m_GoToCardStoreButton = Transform.Find("Kuang/EmptyTag/GoToCardStore").GetComponent<Button>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
            // From here on, every lookup resolves under temp, and most of them resolve inside
            // DialogPrefab.
            m_PrefabButton = Transform.Find("temp/Prefab").GetComponent<Button>();
            m_DialogPrefabRectTransform = Transform.Find("temp/DialogPrefab").GetComponent<RectTransform>();
            // Within DialogPrefab, Help sits under Head, the card texts and standby tag under
            // TopInfoRoot, the effect text under CurEffectRoot, and Sell and Cancel under BtnRoot.
            m_HelpButton = Transform.Find("temp/DialogPrefab/Head/Help").GetComponent<Button>();
            m_TopInfoRootRectTransform = Transform.Find("temp/DialogPrefab/TopInfoRoot").GetComponent<RectTransform>();
            m_CardNameTextMeshProUGUI = Transform.Find("temp/DialogPrefab/TopInfoRoot/CardName").GetComponent<TextMeshProUGUI>();
            m_CardTypeTextMeshProUGUI = Transform.Find("temp/DialogPrefab/TopInfoRoot/CardType").GetComponent<TextMeshProUGUI>();
            m_CardRarityTextMeshProUGUI = Transform.Find("temp/DialogPrefab/TopInfoRoot/CardRarity").GetComponent<TextMeshProUGUI>();
            m_DescTextMeshProUGUI = Transform.Find("temp/DialogPrefab/TopInfoRoot/Desc").GetComponent<TextMeshProUGUI>();
            m_StandbyTagImage = Transform.Find("temp/DialogPrefab/TopInfoRoot/StandbyTag").GetComponent<Image>();
            m_CurEffectDescTextMeshProUGUI = Transform.Find("temp/DialogPrefab/CurEffectRoot/CurEffectDesc").GetComponent<TextMeshProUGUI>();
            m_SellButton = Transform.Find("temp/DialogPrefab/BtnRoot/Sell").GetComponent<Button>();
            // SellLabel is looked up as a child of Sell, so moving the label out of the button
            // breaks this path.
            m_SellLabelTextMeshProUGUI = Transform.Find("temp/DialogPrefab/BtnRoot/Sell/SellLabel").GetComponent<TextMeshProUGUI>();
            m_CancelButton = Transform.Find("temp/DialogPrefab/BtnRoot/Cancel").GetComponent<Button>();
        }

        /// <summary>
        /// 初始化渲染组。
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            // Base initialization runs first. Then both groups receive the same userData, info
            // window before sell window. Both must already exist from InstallField, or this throws
            // a NullReferenceException.
            base.InitSubUIGroup(userData);
            m_GameCardInfoWindowUIGroup.OnInit(userData);
            m_SellWindowUIGroup.OnInit(userData);
        }

        /// <summary>
        /// 更新渲染组。
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            // The update is forwarded after the base update, in the same info-then-sell order that
            // every lifecycle method here uses.
            base.UpdateSubUIGroup();
            m_GameCardInfoWindowUIGroup.OnUpdate();
            m_SellWindowUIGroup.OnUpdate();
        }


        /// <summary>
        /// 打开渲染组。
        /// </summary>
        public override void OpenSubUIGroup(object userData)
        {
            // Each group's OnFormOpen receives the userData passed to this method.
            base.OpenSubUIGroup(userData);
            m_GameCardInfoWindowUIGroup.OnFormOpen(userData);
            m_SellWindowUIGroup.OnFormOpen(userData);
        }

        /// <summary>
        /// 释放渲染组。
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            // Base disposal runs first. Then each group is released in the order the groups were
            // created.
            base.DisposeSubUIGroup();
            m_GameCardInfoWindowUIGroup.Release();
            m_SellWindowUIGroup.Release();
        }
    }
}
