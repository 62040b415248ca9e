/*
 * Drives the farm home screen. It binds its widgets and three sub-panel groups by hierarchy path,
 * builds a row of action buttons from a prefab, and fills the info and fame areas from the current
 * player's held farm data. OnInit loads the atlas, prefabs and databases before LoadAllButton
 * runs, because every button is cloned from generalFarmButton and takes its icon from iconAtlas.
 * Opening a sub-panel hides the main scroll area, and OnReturnBtnForGroup shows it again,
 * refreshes it and rebinds the return button. The manager dialog leads to a close-farm
 * confirmation and to a level-up dialog, which offers a confirm action only when
 * FarmLevelUpLimitDes finds every condition and the fee met.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeFarm;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using Object = UnityEngine.Object;

namespace HotFixUIForm
{

    
    /// <summary>
    /// Ties the panel to the prefab named FarmMainPanel. Every Transform.Find path in InstallField
    /// assumes that prefab's hierarchy.
    /// </summary>
    [UIPrefabName(Name = "FarmMainPanel")]
    public class FarmMainPanel : UIFormBase
    {
        /// <summary>
        /// Land sub-panel. The land button opens it, and OnOpen also opens it when any held plot is
        /// ready to harvest.
        /// </summary>
        [SerializeField]
        public FarmMainPanelNS.FarmLandRootUIGroup m_FarmLandRootUIGroup;

        /// <summary>
        /// Rent-land sub-panel, opened by the rent button, which also hides the main scroll area.
        /// </summary>
        [SerializeField]
        public FarmMainPanelNS.RentFarmLandRootUIGroup m_RentFarmLandRootUIGroup;

        /// <summary>
        /// Warehouse group. It is initialised, updated, opened and released together with the form,
        /// but the warehouse button opens FarmWarehousePanel instead of this group.
        /// </summary>
        [SerializeField]
        public FarmMainPanelNS.FarmWarehouseRootUIGroup m_FarmWarehouseRootUIGroup;

        [SerializeField]
        public TextMeshProUGUI m_TitleLabelTextMeshProUGUI;

        /// <summary>
        /// Its GameObject is switched off while a sub-panel is shown and switched back on in
        /// OnReturnBtnForGroup.
        /// </summary>
        [SerializeField] 
        private RectTransform m_FarmMainScrollRectTransform;

        /// <summary>
        /// Default parent for buttons made by LoadFarmButton when no other RectTransform is passed.
        /// </summary>
        [SerializeField]
        private RectTransform m_FarmMainContentRectTransform;

        /// <summary>
        /// Besides the farm sprite, its children Sign1, Sign2 and Sign3 are toggled in RefreshPanel
        /// according to the fame level.
        /// </summary>
        [SerializeField] 
        private Image m_FarmIconImage;    
        
        [SerializeField]
        public TextMeshProUGUI m_FarmInfoTitleLableTextMeshProUGUI;

        [SerializeField] 
        private TextMeshProUGUI m_FarmInfoLandCountLableTextMeshProUGUI;
    
        [SerializeField] 
        private TextMeshProUGUI m_FarmInfoStateLableTextMeshProUGUI;
        
        [SerializeField]
        private TextMeshProUGUI m_FarmInfoPosLableTextMeshProUGUI;

        /// <summary>
        /// Progress bar whose fillAmount is set to the ratio of current fame experience to the
        /// experience the level needs.
        /// </summary>
        [SerializeField]
        private Image m_FarmFameValueImgImage;
        
        [SerializeField]
        private TextMeshProUGUI m_FarmFameValueLableTextMeshProUGUI;
        
        /// <summary>
        /// Its click handler is first set in OnInit and is replaced in OnReturnBtnForGroup.
        /// </summary>
        [SerializeField]
        public Button m_ReturnButton;
        
        /// <summary>
        /// Holds the button icons. It is loaded in OnInit and read by LoadFarmButton through
        /// GetSprite.
        /// </summary>
        public SpriteAtlas iconAtlas;
        
        /// <summary>
        /// Template cloned once per action button. It must have a Button component and children
        /// named Lable and Icon.
        /// </summary>
        public GameObject generalFarmButton;

        /// <summary>
        /// Source for farm entries (through FarmDatabase[0].Farms), fame levels and level-up data.
        /// </summary>
        public FarmingSeriesDatabase farmingSeriesDatabase;

        public CityDatabase cityDatabase;
        
        /// <summary>
        /// Text row template, cloned for each level-up condition, for the fee row and for each fame
        /// bonus row. Its root must carry a TextMeshProUGUI.
        /// </summary>
        public GameObject farmLevelTmp;

        /// <summary>
        /// Resolves every widget by path from the panel root. If a path no longer matches the
        /// prefab, Find returns null and the following .gameObject or GetComponent call throws a
        /// NullReferenceException.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
        
            // Each group is created, bound to its root object and given this panel as its parent.
            // This has to happen before InitSubUIGroup calls OnInit on it.
            m_FarmLandRootUIGroup = new FarmMainPanelNS.FarmLandRootUIGroup();
            m_FarmLandRootUIGroup.BindGameObject(Transform.Find("Root/FarmLandRoot").gameObject);
            m_FarmLandRootUIGroup.BindParent(this);

            m_RentFarmLandRootUIGroup = new FarmMainPanelNS.RentFarmLandRootUIGroup();
            m_RentFarmLandRootUIGroup.BindGameObject(Transform.Find("Root/RentFarmLandRoot").gameObject);
            m_RentFarmLandRootUIGroup.BindParent(this);

            m_FarmWarehouseRootUIGroup = new FarmMainPanelNS.FarmWarehouseRootUIGroup();
            m_FarmWarehouseRootUIGroup.BindGameObject(Transform.Find("Root/FarmWarehouseRoot").gameObject);
            m_FarmWarehouseRootUIGroup.BindParent(this);

            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_FarmMainScrollRectTransform = Transform.Find("Root/FarmMainScroll").GetComponent<RectTransform>();
            m_FarmMainContentRectTransform = Transform.Find("Root/FarmMainScroll/Viewport/FarmMainContent").GetComponent<RectTransform>();
            m_FarmIconImage = Transform.Find("Root/FarmMainScroll/FarmInfoBg/FarmInfoIconBg/FarmIcon").GetComponent<Image>();
            m_FarmInfoTitleLableTextMeshProUGUI = Transform.Find("Root/FarmMainScroll/FarmInfoBg/FarmInfoTitleLable").GetComponent<TextMeshProUGUI>();
            m_FarmInfoLandCountLableTextMeshProUGUI = Transform.Find("Root/FarmMainScroll/FarmInfoBg/FarmInfoLandCountLable").GetComponent<TextMeshProUGUI>();
            m_FarmInfoStateLableTextMeshProUGUI = Transform.Find("Root/FarmMainScroll/FarmInfoBg/FarmInfoStateLable").GetComponent<TextMeshProUGUI>();
            m_FarmInfoPosLableTextMeshProUGUI = Transform.Find("Root/FarmMainScroll/FarmInfoBg/FarmInfoPosLable").GetComponent<TextMeshProUGUI>();
            m_FarmFameValueImgImage = Transform.Find("Root/FarmMainScroll/FarmFameBg/FarmFameValueBg/FarmFameValueImg").GetComponent<Image>();
            m_FarmFameValueLableTextMeshProUGUI = Transform.Find("Root/FarmMainScroll/FarmFameBg/FarmFameValueBg/FarmFameValueLable").GetComponent<TextMeshProUGUI>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// Hands the same userData to each group in a fixed order: land, rent, warehouse.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            m_FarmLandRootUIGroup.OnInit(userData);
            m_RentFarmLandRootUIGroup.OnInit(userData);
            m_FarmWarehouseRootUIGroup.OnInit(userData);
        }

        /// <summary>
        /// Forwards the per-frame update to the three groups in the same order as initialisation.
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            m_FarmLandRootUIGroup.OnUpdate();
            m_RentFarmLandRootUIGroup.OnUpdate();
            m_FarmWarehouseRootUIGroup.OnUpdate();
        }
        
        /// <summary>
        /// Passes the form's open event and its userData on to each group.
        /// </summary>
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            m_FarmLandRootUIGroup.OnFormOpen(userData);
            m_RentFarmLandRootUIGroup.OnFormOpen(userData);
            m_FarmWarehouseRootUIGroup.OnFormOpen(userData);
        }
        /// <summary>
        /// Releases the three groups after the base disposal.
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_FarmLandRootUIGroup.Release();
            m_RentFarmLandRootUIGroup.Release();
            m_FarmWarehouseRootUIGroup.Release();
        }

        string PanelDialogTitle => CoreMain.Loc.GS("[Constant.LocStr.ClothStore]");

        /// <summary>
        /// Order matters here. The atlas, the button and row prefabs and the farming database must
        /// be loaded before LoadAllButton, because LoadFarmButton instantiates generalFarmButton
        /// and reads iconAtlas.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas"); 
            generalFarmButton = DatabaseSet.GetAsset<GameObject>("GeneralFarmButton");
            farmLevelTmp = DatabaseSet.GetAsset<GameObject>("FarmLevelTmp"); 
            
            farmingSeriesDatabase = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();
            cityDatabase = DatabaseSet.GetDatabase<CityDatabase>();

            LoadAllButton();
            // The default return action closes every UI form without keeping the panel lock and
            // then opens the main canvas. OnReturnBtnForGroup rebuilds the same handler.
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, ()=>{
                CoreHotFix.UI.CloseAll(closePanelLock:false);
                CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);  
            }, GameObject);
            
            m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[FarmMainPanel.Farm]");
        }

        /// <summary>
        /// Runs synchronously up to the fade await, so the panel's text is already filled in by
        /// RefreshPanel before the fade-in starts.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            App.Make<AudioManager>().Play(EnumFarmAudio.FarmMain);
            // When any plot can be harvested, the land panel opens at once and the main scroll
            // area is hidden. RefreshPanel still runs, so the info area is current when the player
            // returns.
            if (IsCanHarvest() == true)
            {
                m_FarmLandRootUIGroup.Open();
                m_FarmMainScrollRectTransform.gameObject.SetActive(false);
            }

            RefreshPanel();
            await UIAnim.ShowFade(GameObject);
        }
        
        public override void OnClose(object userData, Action closeComplete)
        {
            // The icon loaded in RefreshPanel passes this panel as its owner through LoadSprite.
            // The in-place asset clearing runs on close, paired with those loads.
            base.OnClose(userData, closeComplete);
            this.ClearAssetsInPlace();

            App.Make<AudioManager>().PlayBGMusic(false);
        }

        /// <summary>
        /// Rebuilds the info card, state line, land summary, icon, fame signs and fame bar from
        /// LifePlayer.SelfPlayer.HoldFarmData. It is called on open, on returning from a sub-panel
        /// and after a level-up.
        /// </summary>
        private void RefreshPanel()
        {
            LifePlayer player = LifePlayer.SelfPlayer;
            var farmData = LifePlayer.SelfPlayer.HoldFarmData;
            // Takes the entry in the first farm database whose Level equals the player's farm
            // level. The code assumes such an entry exists, because farm.Icon is read later
            // without a check.
            var farm = farmingSeriesDatabase.FarmDatabase[0].Farms.Find(o => o.Level == farmData.Level);
            m_FarmInfoTitleLableTextMeshProUGUI.SetText(farmData.Name);
            m_FarmInfoPosLableTextMeshProUGUI.SetText(CoreMain.Loc.GS("[FarmMainPanel.InPos]") + "："+ farmData.FarmArea.CityName);
            
            // Sets the "nothing planted" default first. The loop then overwrites it from the first
            // plot whose state is CanHarvest, Bad or Planted, and stops there. For plots [Planted,
            // CanHarvest], the first plot matches Planted, so "planting" is shown even though a
            // later plot can be harvested. Priority goes by plot order, not by state.
            m_FarmInfoStateLableTextMeshProUGUI.SetText(CoreMain.Loc.GS("[FarmMainPanel.CurState]") + "：" + CoreMain.Loc.GS("[FarmMainPanel.NothingPlant]"));
            for (int i = 0; i < farmData.HoldFarmLandDatas.Count; i++)
            {
                if (farmData.HoldFarmLandDatas[i].Crop.PlantState == EnumPlantSate.CanHarvest)
                {
                    m_FarmInfoStateLableTextMeshProUGUI.SetText(CoreMain.Loc.GS("[FarmMainPanel.CurState]") + "：" + CoreMain.Loc.GS("[FarmMainPanel.CropCanHar]"));
                    break;
                }
                if (farmData.HoldFarmLandDatas[i].Crop.PlantState == EnumPlantSate.Bad)
                {
                    m_FarmInfoStateLableTextMeshProUGUI.SetText(CoreMain.Loc.GS("[FarmMainPanel.CurState]") + "：" + CoreMain.Loc.GS("[FarmMainPanel.CropBaded]"));
                    break;
                }
                if (farmData.HoldFarmLandDatas[i].Crop.PlantState == EnumPlantSate.Planted)
                {
                    m_FarmInfoStateLableTextMeshProUGUI.SetText(CoreMain.Loc.GS("[FarmMainPanel.CurState]") + "：" + CoreMain.Loc.GS("[FarmMainPanel.CropPlanting]"));
                    break;
                }
            }

            // Three localized lines joined by newlines: the managed land limit (UnitMuLimit), the
            // current land capacity summed over the player's land, and the yearly rent run through
            // MoneyFormat.
            m_FarmInfoLandCountLableTextMeshProUGUI.SetText(string.Format(CoreMain.Loc.GS("[FarmMainPanel.MgrLandCount]"), farmData.UnitMuLimit) + "\n" +
                                                            string.Format(CoreMain.Loc.GS("[FarmMainPanel.CurLandCount]"), player.GetAllLandCapcity()) + "\n" +
                                                            string.Format(CoreMain.Loc.GS("[FarmMainPanel.YearsRentCost]"), CustomHelper.MoneyFormat(player.GetAllLandRent())));

            // The sprite load is fire-and-forget through Forget, so the image may update after
            // RefreshPanel returns. 200.5 is passed as the target size.
            CustomHelper.LoadSprite(farm.Icon, m_FarmIconImage, new Vector2(200.5f,200.5f), null, default, this).Forget();
            
            // Current fame experience set against the experience that the current fame level
            // requires.
            int hasExp = farmData.Exp;
            int totalExp = farmingSeriesDatabase.GetFarmFameLevel(farmData.FameLevel).ExpNeed;
            // The sign order is reversed: Level1 shows Sign3 and Level3 shows Sign1. For any other
            // fame level, none of the cases match and the signs keep whatever state they had.
            switch (farmData.FameLevel)
            {
                case EnumFameLevel.Level1:
                    m_FarmIconImage.transform.Find("Sign3").gameObject.SetActive(true);
                    m_FarmIconImage.transform.Find("Sign2").gameObject.SetActive(false);
                    m_FarmIconImage.transform.Find("Sign1").gameObject.SetActive(false);
                    break;
                case EnumFameLevel.Level2:
                    m_FarmIconImage.transform.Find("Sign2").gameObject.SetActive(true);
                    m_FarmIconImage.transform.Find("Sign3").gameObject.SetActive(false);
                    m_FarmIconImage.transform.Find("Sign1").gameObject.SetActive(false);
                    break;
                case EnumFameLevel.Level3:
                    m_FarmIconImage.transform.Find("Sign1").gameObject.SetActive(true);
                    m_FarmIconImage.transform.Find("Sign2").gameObject.SetActive(false);
                    m_FarmIconImage.transform.Find("Sign3").gameObject.SetActive(false);
                    break;
            }
            // For example, 30 experience out of 120 needed shows "30/120".
            m_FarmFameValueLableTextMeshProUGUI.text = $"{hasExp}/{totalExp}";
            // Multiplying by 1.0f forces float division. With 30 and 120 this gives 0.25, where
            // integer division would give 0 and leave the bar empty.
            m_FarmFameValueImgImage.fillAmount = hasExp * 1.0f / totalExp;
        }

        /// <summary>
        /// Creates five buttons in call order, so their order in the content area follows the order
        /// of these calls.
        /// </summary>
        private void LoadAllButton()
        {
            LoadFarmButton(CoreMain.Loc.GS("[FarmMainPanel.FarmMgr]"), "Img_Farm_Manager", ShowFarmManagerDia);
            // Opens the land panel in place and hides the main scroll area. The return button path
            // restores it through OnReturnBtnForGroup.
            LoadFarmButton(CoreMain.Loc.GS("[FarmMainPanel.FarmLand]"), "Img_Farm_Land", () =>
            {
                m_FarmLandRootUIGroup.Open();
                m_FarmMainScrollRectTransform.gameObject.SetActive(false);
            });
            LoadFarmButton(CoreMain.Loc.GS("[FarmLandRootUIGroup.RentLand]"), "Img_Farm_RentFarm", () =>
            {
                m_RentFarmLandRootUIGroup.Open();
                m_FarmMainScrollRectTransform.gameObject.SetActive(false);
            });
            // The warehouse and stall buttons switch to separate panels with TopSwitch instead of
            // opening an in-place group.
            LoadFarmButton(CoreMain.Loc.GS("[FarmMainPanel.Warehouse]"), "Img_Farm_Ware", () =>
            {
                CoreHotFix.UI.Open<FarmWarehousePanel>(OpenMode.TopSwitch);
            });
            LoadFarmButton(CoreMain.Loc.GS("[FarmMainPanel.GoStall]"), "Img_VillageMaket_Maket", () =>
            {
                CoreHotFix.UI.Open<VillageMarketPanel>(OpenMode.TopSwitch);
            });
        }

        /// <summary>
        /// Clones the button template under rectTransform, or under the main content when none is
        /// given. It sets the label text, takes the icon sprite from the atlas by name and attaches
        /// the click action with audio. The atlas and template must already be loaded.
        /// </summary>
        public void LoadFarmButton(string name, string iconName, Action action, RectTransform rectTransform = null)
        {
            if (rectTransform == null)
            {
                rectTransform = m_FarmMainContentRectTransform;
            }

            var go = Object.Instantiate(generalFarmButton, rectTransform);
            go.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = name;
            go.transform.Find("Icon").GetComponent<Image>().sprite = iconAtlas.GetSprite(iconName);
            go.GetComponent<Button>().AddListenerWithAudio(action);
        }

        /// <summary>
        /// Builds the manager dialog, made of the farm icon, the location text and a farm item
        /// whose child widgets are filled by path. It then adds the close, level-up and "let me
        /// think" options in that order.
        /// </summary>
        private void ShowFarmManagerDia()
        {
            var player = LifePlayer.SelfPlayer;
            var farmData = player.HoldFarmData;
            // Uses the same level lookup as RefreshPanel, so it likewise relies on a matching farm
            // entry.
            var farm = farmingSeriesDatabase.FarmDatabase[0].Farms.Find(o => o.Level == farmData.Level);
            
            var dia = DialogFactory.Dialog().SetTitle(CoreMain.Loc.GS("[FarmMainPanel.FarmMgr]")).
                AddImageReferenceWithStyle(farm.Icon).AddText(CoreMain.Loc.GS("[FarmMainPanel.InPosFarm]") + "：" + LifePlayer.SelfPlayer.HukouArea.FullAreaName);
            
            // The dialog creates the item and hands it back through the out parameter. All the
            // paths below refer to children of that item.
            dia.AddDiaFarmItem(out GameObject item);
            
            Transform t = item.transform;

            t.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = farm.Name;
            
            // Repeats the land limit, capacity and rent summary shown on the main info card.
            t.Find("StateLable1").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[FarmMainPanel.MgrLandCount]"), farmData.UnitMuLimit) + "\n" +
                                                                         string.Format(CoreMain.Loc.GS("[FarmMainPanel.CurLandCount]"), player.GetAllLandCapcity()) + "\n" +
                                                                         string.Format(CoreMain.Loc.GS("[FarmMainPanel.YearsRentCost]"), CustomHelper.MoneyFormat(player.GetAllLandRent()));
            
            // The fame block inside the item is switched on only in this dialog. The level-up
            // dialog leaves it in its prefab state.
            t.Find("FarmFameBg").gameObject.SetActive(true);

            int hasExp = farmData.Exp;
            int totalExp = farmingSeriesDatabase.GetFarmFameLevel(farmData.FameLevel).ExpNeed;
            
            t.Find("FarmFameBg/FarmFameValueBg/FarmFameValueLable").GetComponent<TextMeshProUGUI>().text = $"{hasExp}/{totalExp}";
            // Same float ratio as the main fame bar, for example 30 of 120 gives 0.25.
            t.Find("FarmFameBg/FarmFameValueBg/FarmFameValueImg").GetComponent<Image>().fillAmount = hasExp * 1.0f / totalExp;
            t.Find("FarmFameBg/FarmFameLevelLable").GetComponent<TextMeshProUGUI>().text = CoreMain.Loc.GS("[FarmMainPanel.FameLevel]") + "：" + farmingSeriesDatabase.GetFameLevelName(farmData.FameLevel);

            // Appends one row per fame bonus into the item's scroll content, or writes a fallback
            // line when there are none.
            GetFarmFameLevelDes(item);
            
            // The close option always appears. It only opens a second confirmation dialog and does
            // not close the farm itself.
            dia.AddOption(CoreMain.Loc.GS("[FarmMainPanel.CloseFarm]"), () => { DiaCloseFarm(); });
            // The level-up option is offered only when the level data returned by GetLevelFarmData
            // has at least one condition. A null or empty list hides it.
            if (farmingSeriesDatabase.GetLevelFarmData().Conditions != null && farmingSeriesDatabase.GetLevelFarmData().Conditions.Count >0) 
            { 
                dia.AddOption(CoreMain.Loc.GS("[FarmMainPanel.FramLevelUp]"), () =>{ ShowFarmLevelUpDia(); });
            }
            // The "let me think" option goes last and the chain ends with Show, after all the
            // options have been added.
            dia.AddOption(Constant.LocStr.LetMeThink).Show();
        }
        /// <summary>
        /// Restores the main view after a sub-panel: it resets the title, re-shows the scroll area
        /// and refreshes the data. RemoveAllListeners runs before the handler is re-added, so a
        /// click does not run several stacked handlers.
        /// </summary>
        public void OnReturnBtnForGroup()
        {
            m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[FarmMainPanel.Farm]");
            m_FarmMainScrollRectTransform.gameObject.SetActive(true);
            RefreshPanel();
            m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, ()=>{
                CoreHotFix.UI.CloseAll(closePanelLock:false);
                CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);  
            }, GameObject);
        }
        
        /// <summary>
        /// Shows what the next farm level brings, looked up as the current level plus one. It lists
        /// the conditions and the fee, and offers a confirm action only when they are all met.
        /// </summary>
        private void ShowFarmLevelUpDia()
        {
            var play = LifePlayer.SelfPlayer;
            var farmData = play.HoldFarmData;
            
            // Assumes data exists for the next level, because levelUpFarm.Icon and
            // levelUpFarm.Name are read without a check.
            var levelUpFarm = farmingSeriesDatabase.GetLevelFarmDataByLevel(farmData.Level + 1);
            
            var dia = DialogFactory.Dialog().SetTitle(CoreMain.Loc.GS("[FarmMainPanel.FramLevelUp]")).
                AddImageReferenceWithStyle(reference: levelUpFarm.Icon).
                AddText(CoreMain.Loc.GS("[FarmMainPanel.InPosFarm]") + "：" + LifePlayer.SelfPlayer.HukouArea.FullAreaName);
            
            
            dia.AddDiaFarmItem(out GameObject item);
            
            Transform t = item.transform;
            
            t.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = levelUpFarm.Name;

            // The first line gives the next level's InclueAcresMax through a localized format. The
            // second line is a fixed localized notice.
            t.Find("StateLable1").GetComponent<TextMeshProUGUI>().text =  string.Format(CoreMain.Loc.GS("[FarmMainPanel.FramLandCountUp]"), levelUpFarm.InclueAcresMax) + "\n" +
                                                                          CoreMain.Loc.GS("[FarmMainPanel.NewCropsUnlock]");

            // The second state label is hidden in the prefab state and is switched on here to head
            // the condition list.
            t.Find("StateLable2").gameObject.SetActive(true);
            t.Find("StateLable2").GetComponent<TextMeshProUGUI>().text = CoreMain.Loc.GS("[FarmMainPanel.LevelUpCondition]");
            
            
            // Fills the condition and fee rows into the item and reports whether all of them are
            // met.
            bool enough = FarmLevelUpLimitDes(item);

            // On confirm, the level-up event is raised with the next level's name, acreage, fee
            // and level. The level-up sound plays, UpCost is deducted from the player's money, and
            // RefreshPanel then redraws the main card.
            if (enough == true)
            {
                dia.AddOption(CoreMain.Loc.GS("[FarmMainPanel.LevelTitle]"), () =>
                {
                    LifeEventHelper.FarmLandLevelUpModifyEvent(play, levelUpFarm.Name, levelUpFarm.InclueAcresMax, levelUpFarm.UpLevelFee, levelUpFarm.Level);
                    App.Make<AudioManager>().Play(EnumFarmAudio.FarmLvUp);
                    play.MoneyModifyEvent(-farmData.UpCost); 
                    RefreshPanel();
                });
            }
            else
            {
                // The unmet option carries no action. Options[0] is then given the value of
                // enough, which is false on this branch.
                dia.AddOption(CoreMain.Loc.GS("[FarmMainPanel.LevelUpUnSatisfy]"));
                dia.Options[0].interactable = enough;
            }

            // Cancel is always added last, and Show displays the dialog.
            dia.AddOption(Constant.LocStr.Cancel).Show();
        }
        /// <summary>
        /// Adds one text row per level-up condition plus a final fee row. A row is highlighted with
        /// a color tag when its need exceeds what the player has. The method returns true only if
        /// no row was unmet.
        /// </summary>
        private bool FarmLevelUpLimitDes(GameObject obj)
        {
            bool codeitionEnough = true;

            // The conditions come from GetLevelFarmData, the same call that ShowFarmManagerDia
            // uses to decide whether to offer level-up.
            var farm = farmingSeriesDatabase.GetLevelFarmData();
            
            Transform root = obj.transform.Find("ScrollView/Viewport/Content");
            // Statistics are read from Life.CurrentLife. The fame level and money are read from
            // LifePlayer.SelfPlayer.
            var player = Life.CurrentLife;

            // A row is cloned for every condition, including None, which leaves that row with the
            // template's own text.
            for (int i = 0; i < farm.Conditions.Count; i++)
            {
                var condition = farm.Conditions[i];
                GameObject go = Object.Instantiate(farmLevelTmp, root);
                int needData = condition.TargetValue;
                // Counted for every condition type, even FarmFameLv, which compares the fame level
                // instead.
                int hasData = player.GetCropsStatistics(condition.Condition);
                switch (condition.Condition)
                {
                    case EnumFarmUpLevelConditionMehod.None:
                        break;
                    case EnumFarmUpLevelConditionMehod.TotalSellCountByCropsCode:
                        // A condition is met when the count reaches the target. Target 50 with 30
                        // done shows "(30/50)" highlighted and clears the flag, while 50 done
                        // shows the plain "(50/50)".
                        if (needData > hasData) {
                            codeitionEnough = false;
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("<color=#FD2C2B>{0} ({1}/{2})</color>", CoreMain.Loc.GS("[FarmMainPanel.SellTotalCount]"),hasData, needData);
                        }
                        else
                        {
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("{0} ({1}/{2})",CoreMain.Loc.GS("[FarmMainPanel.SellTotalCount]"), hasData, needData);
                        }
                        break;
                    case EnumFarmUpLevelConditionMehod.TotalPlantCountByCrop:
                        if (needData > hasData) {
                            codeitionEnough = false;
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("<color=#FD2C2B>{0} ({1}/{2})</color>", CoreMain.Loc.GS("[FarmMainPanel.PlantTotalCount]"), hasData, needData);
                        }
                        else
                        {
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("{0} ({1}/{2})",CoreMain.Loc.GS("[FarmMainPanel.PlantTotalCount]"), hasData, needData);
                        }
                        break;
                    case EnumFarmUpLevelConditionMehod.TotalHarvestCountByCrop:
                        if (needData > hasData) {
                            codeitionEnough = false;
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("<color=#FD2C2B>{0} ({1}/{2})</color>", CoreMain.Loc.GS("[FarmMainPanel.HarTotalCount]"), hasData, needData);
                        }
                        else
                        {
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("{0} ({1}/{2})",CoreMain.Loc.GS("[FarmMainPanel.HarTotalCount]"), hasData, needData);
                        }
                        break; 
                    case EnumFarmUpLevelConditionMehod.TotalHealthCareCountByCrop: 
                        if (needData > hasData) {
                            codeitionEnough = false;
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("<color=#FD2C2B>{0} ({1}/{2})</color>", CoreMain.Loc.GS("[FarmMainPanel.CuringTotalCount]"), hasData, needData);
                        }
                        else
                        {
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("{0} ({1}/{2})",CoreMain.Loc.GS("[FarmMainPanel.CuringTotalCount]"), hasData, needData);
                        }
                        break; 
                    case  EnumFarmUpLevelConditionMehod.TotalRentLandCount: 
                        if (needData > hasData) {
                            codeitionEnough = false;
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("<color=#FD2C2B>{0} ({1}/{2})</color>", CoreMain.Loc.GS("[FarmMainPanel.RentLandTotalCount]"), hasData, needData);
                        }
                        else
                        {
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("{0} ({1}/{2})",CoreMain.Loc.GS("[FarmMainPanel.RentLandTotalCount]"), hasData, needData);
                        }
                        break;
                    case EnumFarmUpLevelConditionMehod.TotalBuySeedCount: 
                        if (needData > hasData) {
                            codeitionEnough = false;
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("<color=#FD2C2B>{0} ({1}/{2})</color>", CoreMain.Loc.GS("[FarmMainPanel.BuySeedTotalCount]"), hasData, needData);
                        }
                        else
                        {
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("{0} ({1}/{2})",CoreMain.Loc.GS("[FarmMainPanel.BuySeedTotalCount]"), hasData, needData);
                        }

                        break;
                    // Compares the target with the fame level's integer enum value, then shows
                    // both as fame level names. For example, a target of 2 against a level whose
                    // value is 1 is unmet.
                    case EnumFarmUpLevelConditionMehod.FarmFameLv: 
                        // Local name kept as written. It holds the player's current fame level.
                        var 名声等级 = LifePlayer.SelfPlayer.HoldFarmData.FameLevel;
                        if (needData > (int)名声等级) {
                            codeitionEnough = false;
                            go.GetComponent<TextMeshProUGUI>().text = "<color=#FD2C2B>" + CoreMain.Loc.GS("[FarmMainPanel.FarmFeamLevel]") + $" ({farmingSeriesDatabase.GetFameLevelName(名声等级)}/{farmingSeriesDatabase.GetFameLevelName((EnumFameLevel)needData)})</color>";
                        }
                        else
                        {
                            go.GetComponent<TextMeshProUGUI>().text = CoreMain.Loc.GS("[FarmMainPanel.FarmFeamLevel]") + $" ({farmingSeriesDatabase.GetFameLevelName(名声等级)}/{farmingSeriesDatabase.GetFameLevelName((EnumFameLevel)needData)})";
                        }

                        break;
                    case EnumFarmUpLevelConditionMehod.SuccessOrderCount: 
                        if (needData > hasData) {
                            codeitionEnough = false;
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("<color=#FD2C2B>{0} ({1}/{2})</color>", CoreMain.Loc.GS("[FarmMainPanel.OrderTotalCount]"), hasData, needData);
                        }
                        else
                        {
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("{0} ({1}/{2})",CoreMain.Loc.GS("[FarmMainPanel.OrderTotalCount]"), hasData, needData);
                        }
                        break;
                    case  EnumFarmUpLevelConditionMehod.TotalSellCount: 
                        if (needData > hasData) {
                            codeitionEnough = false;
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("<color=#FD2C2B>{0} ({1}/{2})</color>", CoreMain.Loc.GS("[FarmMainPanel.SellCiTotalCount]"), hasData, needData);
                        }
                        else
                        {
                            go.GetComponent<TextMeshProUGUI>().text = string.Format("{0} ({1}/{2})",CoreMain.Loc.GS("[FarmMainPanel.SellCiTotalCount]"), hasData, needData);
                        }
                        break;
                }
            }
            // The fee row is always added after the conditions. hasCost holds the level's
            // UpLevelFee and totalCost the player's money cast to int. A fee higher than that
            // money fails the check, and an equal amount passes.
            GameObject costGo = Object.Instantiate(farmLevelTmp, root);
            int hasCost =farm.UpLevelFee;
            int totalCost = (int)LifePlayer.SelfPlayer.Money.Value;
            if (hasCost > totalCost) {
                codeitionEnough = false;
                costGo.GetComponent<TextMeshProUGUI>().text = "<color=#FD2C2B>" + CoreMain.Loc.GS("[FarmMainPanel.LevelUpCost]") + $" ({CustomHelper.MoneyFormat(hasCost)}{CoreMain.Loc.GS("[Constant.LocStr.Yuan]")})</color>";
            }
            else
            {
                costGo.GetComponent<TextMeshProUGUI>().text = CoreMain.Loc.GS("[FarmMainPanel.LevelUpCost]") + $" ({CustomHelper.MoneyFormat(hasCost)}{CoreMain.Loc.GS("[Constant.LocStr.Yuan]")})";
            }
            // False if any condition row or the fee row was unmet, otherwise true. An empty
            // condition list makes the fee the only check.
            return codeitionEnough;
        }

        /// <summary>
        /// Lists the held farm's fame bonuses as one row each, with the value followed by a percent
        /// sign. When the dictionary is empty, a fixed fallback line is written into the item's
        /// DesLable instead.
        /// </summary>
        private void GetFarmFameLevelDes(GameObject obj)
        {
            bool hasAdd = true;
            Dictionary<EnumFarmFameResult, int> results = LifePlayer.SelfPlayer.HoldFarmData.FarmFameResults;
            Transform root = obj.transform.Find("ScrollView/Viewport/Content");
        
            foreach (KeyValuePair<EnumFarmFameResult, int> result in results)
            {
                // Cleared on the first entry of any key. The fallback therefore appears only when
                // the dictionary has no entries at all.
                hasAdd = false;
                GameObject go = Object.Instantiate(farmLevelTmp, root);
            
                switch (result.Key)
                {
                    // For a None key, the row is cloned but left with the template's text, because
                    // continue skips the assignment.
                    case EnumFarmFameResult.None:
                        continue;
                    case EnumFarmFameResult.SoldPriceBuff:
                        go.GetComponent<TextMeshProUGUI>().text = $"出售作物的额外加成:{result.Value}%";
                        break;
                    case EnumFarmFameResult.SoldPriceCostBuff:
                        go.GetComponent<TextMeshProUGUI>().text = $"订单收益增幅:{result.Value}%";
                        break;
                    case EnumFarmFameResult.PlantCostBuff:
                        go.GetComponent<TextMeshProUGUI>().text = $"播种费用折扣:{result.Value}%";
                        break;
                    case EnumFarmFameResult.HealthyCareCostBuff:
                        go.GetComponent<TextMeshProUGUI>().text = $"养护费用折扣:{result.Value}%";
                        break;
                    case EnumFarmFameResult.ProvideSpecialSeedProbability:
                        go.GetComponent<TextMeshProUGUI>().text = $"提供特殊种子的概率加成:{result.Value}%";
                        break;
                    case EnumFarmFameResult.RentLandCostBuff:
                        go.GetComponent<TextMeshProUGUI>().text = $"地块年租折扣:{result.Value}%";
                        break;
                    
                }
            }
            if (hasAdd == true)
            {
                obj.transform.Find("DesLable").GetComponent<TextMeshProUGUI>().text = "当前农场名气等级无任何加成";
            }
        }
        
        /// <summary>
        /// Asks for confirmation with fixed text. On OK, it raises the close-farm event for the
        /// player, closes all forms, returns to the main canvas and then shows an info dialog. "Let
        /// me think" simply dismisses the dialog.
        /// </summary>
        private void DiaCloseFarm()
        {
            DialogFactory.Dialog().SetTitle("关闭农场并清算").AddText("此操作将销毁农场中的所有作物,退租所有土地,是否确认关闭农场?")
                .AddOption(Constant.LocStr.OK, delegate
                {
                    LifeEventHelper.CloseFarmLandModifyEvent(LifePlayer.SelfPlayer);
                    
                    CoreHotFix.UI.CloseAll(closePanelLock: false);
                    CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);  
                    
                    DialogFactory.Dialog(EnumDialogType.INFO).SetTitle("关闭农场").AddText("农场已关闭!").Show();
                })
                .AddOption(Constant.LocStr.LetMeThink)
                .Show();
        }

        /// <summary>
        /// Returns true at the first plot whose crop can be harvested. A farm with no plots returns
        /// false.
        /// </summary>
        private bool IsCanHarvest()
        {
            for (int i = 0; i < LifePlayer.SelfPlayer.HoldFarmData.HoldFarmLandDatas.Count; i++)
            {
                if (LifePlayer.SelfPlayer.HoldFarmData.HoldFarmLandDatas[i].Crop.PlantState == EnumPlantSate.CanHarvest)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
