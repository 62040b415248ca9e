/*
 * Builds and runs a Unity warehouse panel that lists the player's stored harvests and seeds,
 * filtered by crop category. OnInit loads prefabs, the database and the atlas through DatabaseSet
 * and wires the return button and the category toggles. OnOpen awaits a fade and then calls
 * LoadCropsTypeBtn, which rebuilds the whole list. A harvest button opens ShowDiaHarves, which can
 * lead to ShowDiaSellCrops, and a seed button opens ShowDiaSeeds. Confirming a destroy raises a
 * LifeEventHelper event and rebuilds the list with the same filter, which togEnumCrops also keeps
 * across reopenings.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using Cysharp.Threading.Tasks;
using SecondLife.Game.LifeFarm;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using SecondLife.Game.LifeAssets;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeEvent;
using SecondLife.UI;
using SecondLife.API;
using SecondLife.Definition.ConstantVariable;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm
{
    /// <summary>
    /// Panel class registered under its prefab name; its serialized fields are bound by child path
    /// in InstallField.
    /// </summary>
    [UIPrefabName(Name = "FarmWarehousePanel")]
    public class FarmWarehousePanel : UIFormBase
    {
        /// <summary>
        /// Categories the next rebuild will walk, in order; LoadCropsTypeBtn replaces it on each
        /// call.
        /// </summary>
        private List<EnumCropsType> cropsTypes;
        [SerializeField]
        private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_ContentRectTransform;
        [SerializeField]
        private Toggle m_TogAllToggle;
        [SerializeField]
        private Toggle m_TogGrainToggle;
        [SerializeField]
        private Toggle m_TogVegetablesToggle;
        [SerializeField]
        private Toggle m_TogFruitsToggle;
        [SerializeField]
        private Toggle m_TogFlowersToggle;
        [SerializeField]
        private Button m_ReturnButton;

        /// <summary>
        /// This field and the four after it are overwritten in OnInit from DatabaseSet, so values
        /// set in the inspector do not last.
        /// </summary>
        public GameObject cropPriceRangeItem;
        public GameObject warehouseEmptyItem;
        public FarmingSeriesDatabase farmingSeriesDatabase;
        public GameObject generalFarmButton;
        public SpriteAtlas iconAtlas;

        /// <summary>
        /// Last category shown; Null means all categories, and OnOpen reuses it so a reopened panel
        /// keeps the earlier filter.
        /// </summary>
        public EnumCropsType togEnumCrops = EnumCropsType.Null;
        /// <summary>
        /// Optional task handed to ShowFade on the next open; it is cleared afterwards so a
        /// finished task is not passed in again.
        /// </summary>
        public UniTask? BeforeTask = null;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Starts with the same four categories as the Null case in LoadCropsTypeBtn.
            cropsTypes = new() { EnumCropsType.Fruit, EnumCropsType.Grain, EnumCropsType.Vegetable, EnumCropsType.Flower };
            cropPriceRangeItem = DatabaseSet.GetAsset<GameObject>("CropPriceRangeItem");
            warehouseEmptyItem = DatabaseSet.GetAsset<GameObject>("WarehouseEmptyItem");
            farmingSeriesDatabase = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();
            generalFarmButton = DatabaseSet.GetAsset<GameObject>("GeneralFarmButton");
            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
            // The return button closes this panel through the hot-fix UI manager.
            m_ReturnButton.AddReturnListenerWithAudio(() => {
                CoreHotFix.UI.Close(this);
            },GameObject);
            // Toggle listeners are added here, once per panel, not on each open, so reopening does
            // not stack extra handlers.
            OnTog();
        }

        /// <summary>
        /// async void: the list is built only after the fade finishes, and any exception here is
        /// not returned to the caller.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            await UIAnim.ShowFade(GameObject, BeforeTask);
            BeforeTask = null;

            // Rebuilds with the remembered filter, so the list reflects the current holdings each
            // time the panel opens.
            LoadCropsTypeBtn(togEnumCrops);
        }

        /// <summary>
        /// 加载该类型仓库
        /// </summary>
        /// <param name="cropsType"></param>
        private void LoadCropsTypeBtn(EnumCropsType cropsType = EnumCropsType.Null)
        {
            // Stored first so that later opens reuse this filter.
            togEnumCrops = cropsType;
            //加载全部仓库
            var cropsHarves = LifePlayer.SelfPlayer.HoldCropsHarves;
            //加载农作物价格
            var priceTrends = Life.CurrentLife.CropsPriceTrend;
            var noCropThings = true;
            // Values not listed below leave cropsTypes unchanged from the previous call.
            switch (cropsType)
            {
                case EnumCropsType.Fruit: cropsTypes = new() { cropsType }; break;
                case EnumCropsType.Grain: cropsTypes = new() { cropsType }; break;
                case EnumCropsType.Vegetable: cropsTypes = new() { cropsType }; break;
                case EnumCropsType.Flower: cropsTypes = new() { cropsType }; break;
                case EnumCropsType.Null: cropsTypes = new() { EnumCropsType.Fruit, EnumCropsType.Grain, EnumCropsType.Vegetable, EnumCropsType.Flower }; break;
            }

            // Removes the previous rows so that switching filters does not append to the old list.
            m_ContentRectTransform.ClearChilds();
            for (int i = 0; i < cropsTypes.Count; i++)
            {
                EnumCropsType cropTypeData = cropsTypes[i];
                // FindAll returns a list even when nothing matches, so the Count check is what
                // actually skips empty categories.
                var cropHarves = cropsHarves.FindAll(o => o.CropsType == cropTypeData);
                if (cropHarves != null && cropHarves.Count > 0)
                {
                    // Any matching harvest means the empty placeholder is not added.
                    noCropThings = false;
                    // 先获取所有不重复的农产品
                    var names = new List<string>();
                    // Collects distinct names in first-seen order, e.g. harvests [Wheat age 0,
                    // Corn, Wheat age 1] give [Wheat, Corn], so each crop gets one price row
                    // followed by all its harvest buttons.
                    for (int j = 0; j < cropHarves.Count; j++)
                    {
                        if (!names.Contains(cropHarves[j].Name))
                        {
                            names.Add(cropHarves[j].Name);
                        }
                    }
                    // 农产品不重复
                    for (int j = 0; j < names.Count; j++)
                    {
                        // The unit comes from the database entry's crop type for this name, not
                        // from the harvest record.
                        string cropsUnit = farmingSeriesDatabase.GetCropsUnit(farmingSeriesDatabase.GetCropsDataByName(names[j]).cropsType);
                        var priceRangeItem = Object.Instantiate(cropPriceRangeItem, m_ContentRectTransform);
                        priceRangeItem.transform.Find("DesBg/Lable").GetComponent<TextMeshProUGUI>().text = $"{names[j]}价格趋势";
                        //上年价格
                        int lastYearPrice = priceTrends[names[j]][0].Round();
                        //今年价格
                        int thisYearPrice = priceTrends[names[j]][1].Round();
                        //明年价格
                        int nextYearPrice = priceTrends[names[j]][2].Round();
                        // priceTrends holds three values per crop name, indexed 0 to 2 for last,
                        // this and next year, each rounded to int before display and comparison.
                        priceRangeItem.transform.Find("PriceThisYearBg/PriceLable").GetComponent<TextMeshProUGUI>().text = $"{thisYearPrice.MoneyFormat()}元/{cropsUnit}";
                        priceRangeItem.transform.Find("PriceNextYearBg/PriceLable").GetComponent<TextMeshProUGUI>().text = $"{nextYearPrice.MoneyFormat()}元/{cropsUnit}";
                        // An Up arrow appears only when the price strictly rises; equal prices
                        // show Down, e.g. last year 10 and this year 10 shows Down.
                        if (thisYearPrice > lastYearPrice) priceRangeItem.transform.Find("PriceThisYearBg/Up").gameObject.SetActive(true);
                        else priceRangeItem.transform.Find("PriceThisYearBg/Down").gameObject.SetActive(true);
                        if (nextYearPrice > thisYearPrice) priceRangeItem.transform.Find("PriceNextYearBg/Up").gameObject.SetActive(true);
                        else priceRangeItem.transform.Find("PriceNextYearBg/Down").gameObject.SetActive(true);
                        // Searches all holdings by name, not only this category, so every batch of
                        // the crop is listed, one button each.
                        var arr = cropsHarves.FindAll(o => o.Name == names[j]);
                        for (int k = 0; k < arr.Count; k++)
                        {
                            var datas = arr[k];
                            var cropItem = Object.Instantiate(generalFarmButton, m_ContentRectTransform);
                            var name = string.Empty;
                            // Age picks the label: 0 gives this year's, 1 last year's, 2 the year
                            // before's, and larger values use the number, e.g. Age 5 gives "5年前产"
                            // plus the name.
                            if (datas.Age == 0) name = $"今年产{datas.Name}";
                            else if (datas.Age == 1) name = $"去年产{datas.Name}";
                            else if (datas.Age == 2) name = $"前年产{datas.Name}";
                            else name = $"{datas.Age}年前产{datas.Name}";
                            // The held quantity and unit are appended to the same label that is
                            // later passed on as the dialog title.
                            name += $"{datas.HarvestCount}{cropsUnit}";
                            cropItem.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = name;
                            //加载图标
                            var icon = cropItem.transform.Find("Icon").GetComponent<Image>();
                            var assetRef = farmingSeriesDatabase.GetCropsDataByGuidAndType(datas.GUID, datas.CropsType).Icon;
                            // The icon loads in the background with Forget, so the button can
                            // appear before its sprite does.
                            CustomHelper.LoadSprite(assetRef, icon, new Vector2(107, 107), null, default, this).Forget();
                            // The closure captures this batch, its label, its category and the
                            // current filter, so the dialog can rebuild the list with the same
                            // filter.
                            cropItem.GetComponent<Button>().AddListenerWithAudio(() =>
                            {
                                //点击该农作物
                                ShowDiaHarves(datas, name, cropTypeData, cropsType);
                            });
                        }
                    }
                }
            }
            //创建种子
            var seed = LifePlayer.SelfPlayer.HoldCropsSeeds;
            // Seed buttons are added after all harvest rows; each shows only if its database crop
            // type matches the filter or the filter is Null.
            if (seed != null && seed.Count > 0)
            {
                for (int j = 0; j < seed.Count; j++)
                {
                    // A copy of j for the closure: a for-loop variable is shared across
                    // iterations, so without it every click would use the final index.
                    var idx = j;
                    var cropData = farmingSeriesDatabase.GetCropsDataByName(seed[j].Name);
                    if (cropData.cropsType == cropsType || cropsType == EnumCropsType.Null)
                    {
                        var cropItem = Object.Instantiate(generalFarmButton, m_ContentRectTransform);
                        cropItem.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = $"{seed[j].Name}种子";
                        CustomHelper.LoadSprite(cropData.Icon, cropItem.transform.Find("Icon").GetComponent<Image>(), new Vector2(107, 107)).Forget();
                        cropItem.GetComponent<Button>().AddListenerWithAudio(() =>
                        {
                            //点击该种子
                            ShowDiaSeeds(seed[idx], cropsType);
                        });
                        // A matching seed also counts as content, so a warehouse holding only
                        // seeds shows no empty placeholder.
                        noCropThings = false;
                    }
                }
            }
            // Added only when no harvest and no seed matched the filter.
            if (noCropThings) Object.Instantiate(warehouseEmptyItem, m_ContentRectTransform);
        }
        /// <summary>
        /// 显示农作物的对话框
        /// </summary>
        /// <param name="data"></param>
        /// <param name="name"></param>
        /// <param name="cropsType"></param>
        private void ShowDiaHarves(CropsHarvestData data, string name, EnumCropsType cropsType, EnumCropsType togCropsType)
        {
            var info = farmingSeriesDatabase.GetCropsDataByGuidAndType(data.GUID, data.CropsType);
            // Estimated income is round(this year's price × TimeCoefficient × 0.85) ×
            // HarvestCount, rounded per unit before multiplying, e.g. price 20 and coefficient 1
            // give 17 per unit, and 30 units give 510.
            int price = (Life.CurrentLife.CropsPriceTrend[data.Name][1] * data.TimeCoefficient * 0.85f).Round() * data.HarvestCount;
            var dia = DialogFactory.Dialog(
                     dialogStyle: EnumDialogStyle.DialogHarvest,
                     activitiesType: EnumActivitiesType.HotFix)
                //设置标题
                .SetTitle(name)
                //添加农作物整体图标
                 .AddImageReferenceWithStyle(info.Icon)
                .AddDiaFarmItem(out var farmItem, farmItemType: EnumFarmItemType.harvest);
            //添加标题文字
            farmItem.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = $"存放{data.TimeOut + 1}年后将变质,自动销毁";
            //添加描述文字
            farmItem.transform.Find("DesLable").GetComponent<TextMeshProUGUI>().text = $"预计收益{price.MoneyFormat()}元";
            // Fixed height for the farm item inside the dialog layout.
            farmItem.GetComponent<LayoutElement>().preferredHeight = 220;
            dia
                //添加前往集市按钮
                .AddOption("前往集市", () =>
                {
                    // Opens the market panel with TopSwitch; the warehouse list is not rebuilt
                    // here.
                    CoreHotFix.UI.Open<VillageMarketPanel>(OpenMode.TopSwitch);
                })
                //添加前往供销社出售按钮
                 .AddOption("前往供销社出售", () =>
                 {
                     CoreHotFix.UI.Open<SupplyandSellPanel>(OpenMode.TopSwitch);
                 })
                //添加销毁按钮
                 .AddOption("销毁", () =>
                 {
                     // The destroy option opens the quantity dialog and forwards togCropsType so
                     // that its rebuild keeps the current filter.
                     ShowDiaSellCrops(name, data, info, price, cropsType, togCropsType);
                 })
                 //添加让我想想按钮
                 .AddOption(Constant.LocStr.LetMeThink, null)
                //显示对话框
                 .Show(EnumDialogPriorityType.Normal, sfxAudio: EnumSfxAudio.DialogHarvest);
        }
        /// <summary>
        /// 销毁农作物
        /// </summary>
        /// <param name="name"></param>
        /// <param name="data"></param>
        /// <param name="info"></param>
        /// <param name="price"></param>
        /// <param name="cropsType"></param>
        private void ShowDiaSellCrops(string name, CropsHarvestData data, Crops info, int price, EnumCropsType cropsType, EnumCropsType togCropsType)
        {
            // Unit looked up from the harvest's own crop type for the question text.
            string unit = farmingSeriesDatabase.GetCropsUnit(data.CropsType);
            // The count control receives the held HarvestCount as its last bound, so the chosen
            // amount stays within what the player owns.
            DialogFactory.Dialog(
                       dialogStyle: EnumDialogStyle.DialogHarvest,
                       activitiesType: EnumActivitiesType.HotFix)
                   //设置标题
                  .SetTitle("销毁")
                  //添加农作物整体图标
                  .AddImageReferenceWithStyle(info.Icon)
                  .AddText($"当前拥有{data.HarvestCount}斤{name},请问此次要销毁多少{unit}?")
                  //添加数量选择
                  .AddCountControl(1, 1, data.HarvestCount, a => { }, out var countControl)
                  .AddOption(Constant.LocStr.OK, () =>
                  {
                      // The amount is read by parsing the control's text, then sent with the
                      // batch's GUID, name and TimeOut to the destroy event.
                      LifeEventHelper.FarmSellHarvestModifyEvent(LifePlayer.SelfPlayer, data.GUID, data.Name, data.TimeOut, int.Parse(countControl.Value.text));
                      // Rebuilds after the event so the list shows the reduced or removed batch.
                      LoadCropsTypeBtn(togCropsType);
                  })
                   //添加取消按钮
                   .AddOption(Constant.LocStr.Cancel, null)
                  //显示对话框
                  .Show(EnumDialogPriorityType.Normal, sfxAudio: EnumSfxAudio.DialogHarvest);
        }
        /// <summary>
        /// 显示农作物种子的对话框
        /// </summary>
        /// <param name="data"></param>
        /// <param name="cropsType"></param>
        private void ShowDiaSeeds(CropsSeedData data, EnumCropsType cropsType)
        {
            // Seed details come from the database entry matched by GUID and crop type.
            var info = farmingSeriesDatabase.GetCropsDataByGuidAndType(data.GUID, data.CropsType);
            var dia = DialogFactory.Dialog(
                     dialogStyle: EnumDialogStyle.DialogHarvest,
                     activitiesType: EnumActivitiesType.HotFix)
                //设置标题
                .SetTitle($"{data.Name}种子")
                //添加农作物整体图标
                 .AddImageReferenceWithStyle(info.Icon)
                .AddDiaFarmItem(out var farmItem);
            //添加标题文字
            farmItem.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = data.Name;
            //添加状态文字
            farmItem.transform.Find("StateLable1").GetComponent<TextMeshProUGUI>().text = $"{farmingSeriesDatabase.GetCropsDes(EnumCropsDes.ImportClimate, info)}\n{farmingSeriesDatabase.GetCropsDes(EnumCropsDes.ImportSoil, info)}\n{farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Fertility, info)}";
            // StateLable2 is switched on before its text is set.
            farmItem.transform.Find("StateLable2").gameObject.SetActive(true);
            farmItem.transform.Find("StateLable2").GetComponent<TextMeshProUGUI>().text = farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Separatable, info);
            //添加描述文字
            farmItem.transform.Find("DesLable").GetComponent<TextMeshProUGUI>().text = $"剩余还可播种{data.SeedUseCount}亩地" + "\n" + $"{data.TimeOutSeed + 1}年后过期";
            dia
                //添加销毁按钮
                 .AddOption("销毁", () =>
                 {
                     // Destroying a seed needs a second confirmation dialog; nothing changes
                     // unless OK is chosen there.
                     DialogFactory.Dialog(
                    dialogStyle: EnumDialogStyle.DialogHarvest,
                    activitiesType: EnumActivitiesType.HotFix)
                //设置标题
                .SetTitle("销毁")
                //添加标题文字
                 .AddText($"确定销毁{data.Name}种子吗?")
                 //添加销毁按钮
                  .AddOption(Constant.LocStr.OK, () =>
                  {
                      // The event carries the seed's GUID, name, expiry, remaining sowing count
                      // and price; the list is then rebuilt with the filter captured when the
                      // button was made.
                      LifeEventHelper.CropsSeedsDestroyModifyEvent(LifePlayer.SelfPlayer, data.GUID, data.Name, data.TimeOutSeed, data.SeedUseCount, data.CropsPrice);
                      LoadCropsTypeBtn(cropsType);
                  })
                  //添加取消按钮
                   .AddOption(Constant.LocStr.Cancel, null)
                //显示对话框
                 .Show(EnumDialogPriorityType.Normal, sfxAudio: EnumSfxAudio.DialogHarvest);
                 })
                 //添加取消按钮
                 .AddOption(Constant.LocStr.Cancel, null)
                //显示对话框
                 .Show(EnumDialogPriorityType.Normal, sfxAudio: EnumSfxAudio.DialogHarvest);
        }
        /// <summary>
        /// Each toggle rebuilds the list for its category; the All toggle passes no argument, so
        /// the default Null shows every category.
        /// </summary>
        private void OnTog()
        {
            m_TogAllToggle.AddTogListenerWithAudio(() => LoadCropsTypeBtn());
            m_TogFlowersToggle.AddTogListenerWithAudio(() => LoadCropsTypeBtn(EnumCropsType.Flower));
            m_TogFruitsToggle.AddTogListenerWithAudio(() => LoadCropsTypeBtn(EnumCropsType.Fruit));
            m_TogGrainToggle.AddTogListenerWithAudio(() => LoadCropsTypeBtn(EnumCropsType.Grain));
            m_TogVegetablesToggle.AddTogListenerWithAudio(() => LoadCropsTypeBtn(EnumCropsType.Vegetable));
        }
        /// <summary>
        /// Binds the serialized fields by hierarchy path; if a child is renamed, Find returns null
        /// and the GetComponent call throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_TitleLabelTextMeshProUGUI = this.Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_ContentRectTransform = this.Transform.Find("Root/Scroll/Viewport/Content").GetComponent<RectTransform>();
            m_TogAllToggle = this.Transform.Find("Root/TogRoot/TogAll").GetComponent<Toggle>();
            m_TogGrainToggle = this.Transform.Find("Root/TogRoot/TogGrain").GetComponent<Toggle>();
            m_TogVegetablesToggle = this.Transform.Find("Root/TogRoot/TogVegetables").GetComponent<Toggle>();
            m_TogFruitsToggle = this.Transform.Find("Root/TogRoot/TogFruits").GetComponent<Toggle>();
            m_TogFlowersToggle = this.Transform.Find("Root/TogRoot/TogFlowers").GetComponent<Toggle>();
            m_ReturnButton = this.Transform.Find("Return").GetComponent<Button>();
        }
        /// <summary>
        /// These four overrides only forward to the base class.
        /// </summary>
        public override void InitSubUIGroup(object userData) { base.InitSubUIGroup(userData); }
        public override void UpdateSubUIGroup() { base.UpdateSubUIGroup(); }
        public override void OpenSubUIGroup(object userData) { base.OpenSubUIGroup(userData); }
        public override void DisposeSubUIGroup() { base.DisposeSubUIGroup(); }
    }
}
