/*
 * Builds the farm warehouse screen from the player's stored harvests and seeds, listing crop
 * categories in a fixed order followed by a seed section, or a placeholder when both are empty.
 * Each crop that is held gets a price-trend card, then one button per stored batch. Batch and seed
 * buttons open dialogs that lead to the market, the supply co-op or destruction. Destroying
 * anything fires a life event and rebuilds the list, which is cleared first so the rebuild never
 * duplicates rows. The parent panel supplies the crop database, the icon atlas, the button prefab,
 * the title label and the return button, so it must be bound before the group opens.
 */
using Cysharp.Threading.Tasks;
using SecondLife.API;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Data;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeFarm;
using SecondLife.Helper;
using SecondLife.UI;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;


namespace HotFixUIForm.FarmMainPanelNS
{
    public class FarmWarehouseRootUIGroup : UIGroupBase

    {
        /// <summary>
        /// Category sections appear in this list's order, and only these four categories are ever
        /// shown.
        /// </summary>
        private List<EnumCropsType> cropsTypes;

        public GameObject cropPriceRangeItem;
        public GameObject warehouseEmptyItem;
        public GameObject cropsTypeTitleItem;

        /// <summary>
        /// The parent is set by the serializer or by BindParent and is read on every rebuild and in
        /// every dialog, so it must be assigned before OnOpen.
        /// </summary>
        [SerializeField] private FarmMainPanel m_Parent;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            this.cropsTypes = new List<EnumCropsType> { EnumCropsType.Grain, EnumCropsType.Vegetable, EnumCropsType.Fruit, EnumCropsType.Flower };
            // Row prefabs are fetched by asset name once at init and reused for every rebuild.
            this.cropPriceRangeItem = DatabaseSet.GetAsset<GameObject>("CropPriceRangeItem");
            this.warehouseEmptyItem = DatabaseSet.GetAsset<GameObject>("WarehouseEmptyItem");
            this.cropsTypeTitleItem = DatabaseSet.GetAsset<GameObject>("CropsTypeTitleItem");
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The title and return handler are set before the list is built, so the screen is
            // labelled even while icons are still loading.
            this.OnReturnBtn();
            this.LoadCropsTypeBtn();
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
        }

        private void LoadCropsTypeBtn()
        {
            // Holdings and price trends are read fresh on each call, which is why calling this
            // method again after a destroy shows the new state.
            List<CropsHarvestData> harvestData = LifePlayer.SelfPlayer.HoldCropsHarves;
            var priceTrendData = Life.CurrentLife.CropsPriceTrend;
            bool ifIsempty = true;
            // Clearing the container first keeps repeated calls from stacking old rows under new
            // ones.
            CustomHelper.ClearChilds(this.m_FarmWarehouseContentRectTransform);
            for (int j = 0; j < this.cropsTypes.Count; j++)
            {
                EnumCropsType cropTypeData = this.cropsTypes[j];
                // A category with no held batches is skipped entirely, so it gets no title row.
                List<CropsHarvestData> temp = harvestData.FindAll(o => o.CropsType == cropTypeData);
                if (temp != null && temp.Count > 0)
                {
                    ifIsempty = false;
                    GameObject typeTitle = GameObject.Instantiate(this.cropsTypeTitleItem, m_FarmWarehouseContentRectTransform);
                    typeTitle.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = m_Parent.farmingSeriesDatabase.GetEnumCropsTypeName(this.cropsTypes[j]);
                    typeTitle.transform.Find("Icon").GetComponent<Image>().sprite = m_Parent.iconAtlas.GetSprite(m_Parent.farmingSeriesDatabase.GetEnumCropsTypeIcon(this.cropsTypes[j]));
                    // Duplicate names are collapsed in first-seen order. For example, batches
                    // wheat (age 0), wheat (age 1) and corn give names wheat and corn: one price
                    // card per crop, with each batch getting its own button below.
                    List<string> names = new List<string>();
                    for (int i = 0; i < temp.Count; i++)
                    {
                        if (!names.Contains(temp[i].Name))
                        {
                            names.Add(temp[i].Name);
                        }
                    }
                    for (int i = 0; i < names.Count; i++)
                    {
                        // The unit comes from the crop's category in the database, so all crops of
                        // one category share a unit.
                        string unit = m_Parent.farmingSeriesDatabase.GetCropsUnit(m_Parent.farmingSeriesDatabase.GetCropsDataByName(names[i]).cropsType);
                        GameObject priceRangeGO = GameObject.Instantiate(this.cropPriceRangeItem, m_FarmWarehouseContentRectTransform);
                        priceRangeGO.transform.Find("DesBg/Lable").GetComponent<TextMeshProUGUI>().text = string.Format("{0}价格趋势", names[i]);
                        //价格
                        int lastCash = CustomHelper.Round(priceTrendData[names[i]][0]);
                        int currentCash = CustomHelper.Round(priceTrendData[names[i]][1]);
                        int nextCash = CustomHelper.Round(priceTrendData[names[i]][2]);
                        priceRangeGO.transform.Find("PriceThisYearBg/PriceLable").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(currentCash) + "元/" + unit;
                        priceRangeGO.transform.Find("PriceNextYearBg/PriceLable").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(nextCash) + "元/" + unit;
                        // Only a strictly higher rounded price shows Up. If the last and current
                        // prices round to the same integer, the Down arrow is shown.
                        if (currentCash > lastCash)
                        {
                            priceRangeGO.transform.Find("PriceThisYearBg/Up").gameObject.SetActive(true);
                        }
                        else
                        {
                            priceRangeGO.transform.Find("PriceThisYearBg/Down").gameObject.SetActive(true);
                        }
                        if (nextCash > currentCash)
                        {
                            priceRangeGO.transform.Find("PriceNextYearBg/Up").gameObject.SetActive(true);
                        }
                        else
                        {
                            priceRangeGO.transform.Find("PriceNextYearBg/Down").gameObject.SetActive(true);
                        }

                        //仓库
                        List<CropsHarvestData> datas = harvestData.FindAll(o => o.Name == names[i]);
                        for (int k = 0; k < datas.Count; k++)
                        {
                            CropsHarvestData data = datas[k];
                            //按钮
                            GameObject typeButton = GameObject.Instantiate(m_Parent.generalFarmButton, m_FarmWarehouseContentRectTransform);
                            string typeName = string.Empty;
                            // An age of 0, 1 or 2 maps to this year, last year or the year before.
                            // Any other age uses the numeric form, so an age of 5 reads as
                            // harvested 5 years ago.
                            if (data.Age == 0)
                            {
                                typeName = string.Format("今年产{0}", data.Name);
                            }
                            else if (data.Age == 1)
                            {
                                typeName = string.Format("去年产{0}", data.Name);
                            }
                            else if (data.Age == 2)
                            {
                                typeName = string.Format("前年产{0}", data.Name);
                            }
                            else
                            {
                                typeName = string.Format("{0}年前产{1}", data.Age, data.Name);
                            }
                            // The batch quantity and unit are appended to the label; that full
                            // label also becomes the dialog title.
                            typeName += string.Format("{0}{1}", data.HarvestCount, unit);
                            typeButton.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = typeName;
                            Image typeButtonIcon = typeButton.transform.Find("Icon").GetComponent<Image>();
                            // The icon loads asynchronously and is not awaited, so the row appears
                            // first and the sprite fills in later.
                            CustomHelper.LoadSprite(m_Parent.farmingSeriesDatabase.GetCropsDataByGuidAndType(data.GUID, data.CropsType).Icon, typeButtonIcon, new Vector2(107, 107), null, default, m_Parent).Forget();
                            // The variables data, typeName and cropTypeData are declared inside
                            // the loop body, so each button's handler keeps its own batch and
                            // label.
                            CustomHelper.AddListenerWithAudio(typeButton.GetComponent<Button>(), () => { this.ShowDiaHarves(data, typeName, cropTypeData); });
                        }
                    }
                }
            }
            //种子
            var seed = LifePlayer.SelfPlayer.HoldCropsSeeds;
            // Seeds are listed after all crop categories under a single title, and seeds are not
            // grouped by name.
            if (seed != null && seed.Count > 0)
            {
                ifIsempty = false;
                GameObject typeTitle = GameObject.Instantiate(this.cropsTypeTitleItem, m_FarmWarehouseContentRectTransform);
                typeTitle.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = "种子";
                typeTitle.transform.Find("Icon").GetComponent<Image>().sprite = m_Parent.iconAtlas.GetSprite("icon_GuidanceSeed");
                for (int i = 0; i < seed.Count; i++)
                {
                    // The for-loop variable is shared across iterations, so the lambda captures
                    // this copy. Capturing i directly would make every button read
                    // seed[seed.Count] when clicked.
                    int idx = i;
                    Crops data = m_Parent.farmingSeriesDatabase.GetCropsDataByName(seed[i].Name);
                    GameObject typeButton = GameObject.Instantiate(m_Parent.generalFarmButton, m_FarmWarehouseContentRectTransform);
                    typeButton.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = seed[i].Name + "种子";
                    CustomHelper.LoadSprite(data.Icon, typeButton.transform.Find("Icon").GetComponent<Image>(), new Vector2(107, 107)).Forget();
                    CustomHelper.AddListenerWithAudio(typeButton.GetComponent<Button>(), () => { this.ShowDiaSeeds(seed[idx]); });
                }
            }
            // The placeholder appears only when no category had a batch and no seeds are held.
            if (ifIsempty)
            {
                GameObject.Instantiate(this.warehouseEmptyItem, m_FarmWarehouseContentRectTransform);
            }
        }

        private void ShowDiaHarves(CropsHarvestData data, string name, EnumCropsType cropsType)
        {
            Crops info = m_Parent.farmingSeriesDatabase.GetCropsDataByGuidAndType(data.GUID, data.CropsType);
            // The estimated income is the rounded current-year price times the batch count. For
            // example, a rounded price of 4 with HarvestCount 50 gives 200.
            int price = CustomHelper.Round(Life.CurrentLife.CropsPriceTrend[data.Name][1]) * data.HarvestCount;
            DialogFactory.Dialog()
                .SetTitle(name)
                .AddImageReferenceWithStyle(info.Icon)
                .AddText("预计收益" + CustomHelper.MoneyFormat(price) + "元")
                .AddText(string.Format("存放{0}年后将变质,自动销毁", data.TimeOut + 1))
                .AddOption("前往集市", () =>
                {
                    // Both market options open the other panel, close this group and hand control
                    // back to the parent, so returning later does not land on this list.
                    CoreHotFix.UI.Open<VillageMarketPanel>(OpenMode.TopSwitch);
                    this.Close();
                    m_Parent.OnReturnBtnForGroup();
                })
                .AddOption("前往供销社出售", () =>
                {
                    CoreHotFix.UI.Open<SupplyandSellPanel>(OpenMode.TopSwitch);
                    this.Close();
                    m_Parent.OnReturnBtnForGroup();
                })
                .AddOption("销毁", () =>
                {
                    // Destroying goes through a second dialog where the quantity is chosen, so it
                    // does not happen immediately.
                    this.ShowDiaSellCrops(name, data, info, price, cropsType);
                })
                .AddOption(Constant.LocStr.LetMeThink)
                .Show();
        }

        private void ShowDiaSellCrops(string name, CropsHarvestData data, Crops info, int price, EnumCropsType cropsType)
        {
            string unit = m_Parent.farmingSeriesDatabase.GetCropsUnit(data.CropsType);
            DialogFactory.Dialog()
                .SetTitle("销毁")
                .AddImageReferenceWithStyle(info.Icon)
                .AddText(string.Format("当前拥有{0}斤{1},请问此次要销毁多少{2}?", data.HarvestCount, name, unit))
                .AddCountControl(1, 1, data.HarvestCount, (a) =>
                {
                }, out var countControl)
                .AddOption(Constant.LocStr.OK, () =>
                {
                    // The quantity is parsed from the count control's text when OK is pressed, and
                    // the list is rebuilt afterwards so the reduced or removed batch shows up.
                    LifeEventHelper.FarmSellHarvestModifyEvent(LifePlayer.SelfPlayer, data.GUID, data.Name, data.TimeOut, int.Parse(countControl.Value.text), 0, true, true);
                    LoadCropsTypeBtn();
                })
                .AddOption(Constant.LocStr.Cancel)
                .Show();
        }

        private void ShowDiaSeeds(CropsSeedData data)
        {
            Crops info = m_Parent.farmingSeriesDatabase.GetCropsDataByGuidAndType(data.GUID, data.CropsType);
            DialogFactory.Dialog()
                .SetTitle(string.Format("{0}种子", data.Name))
                .AddImageReferenceWithStyle(info.Icon)
                .AddText(m_Parent.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.OriginalPrice, info))
                .AddText(m_Parent.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.Output, info))
                .AddText(m_Parent.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.PrimeVlue, info))
                .AddText(m_Parent.farmingSeriesDatabase.GetCropsDes(EnumCropsDes.FarmingLand, info))
                .AddText(string.Format("剩余还可播种{0}亩地", data.SeedUseCount))
                .AddText(string.Format("{0}年后过期", data.TimeOutSeed + 1))
                .AddOption("销毁", () =>
                {
                    // Destroying seeds asks for a confirmation first, and the whole seed entry is
                    // removed rather than a chosen amount.
                    DialogFactory.Dialog()
                        .SetTitle("销毁")
                        .AddText(string.Format("确定销毁{0}种子吗?", data.Name))
                        .AddOption(Constant.LocStr.OK, () =>
                        {
                            // After the destroy event, the list is rebuilt so the seed row
                            // disappears.
                            LifeEventHelper.CropsSeedsDestroyModifyEvent(LifePlayer.SelfPlayer, data.GUID, data.Name, data.TimeOutSeed, data.SeedUseCount, data.CropsPrice);
                            LoadCropsTypeBtn();
                        })
                        .AddOption(Constant.LocStr.Cancel)
                        .Show();
                })
                .AddOption(Constant.LocStr.Cancel)
                .Show();
        }

        /// <summary>
        /// Sets the shared title and binds the parent's return button so that it closes this group
        /// and returns to the parent's menu.
        /// </summary>
        public void OnReturnBtn()
        {
            this.m_Parent.m_TitleLabelTextMeshProUGUI.text = "仓库";
            CustomHelper.AddReturnListenerWithAudio(m_Parent.m_ReturnButton, () =>
            {
                this.Close();
                m_Parent.OnReturnBtnForGroup();
            });
        }
        /// <summary>
        /// Binds the return button so that one press rebuilds the list and restores the OnReturnBtn
        /// binding, so a second press leaves the warehouse.
        /// </summary>
        public void OnReturnBtnIn()
        {
            CustomHelper.AddReturnListenerWithAudio(m_Parent.m_ReturnButton, () =>
            {
                this.LoadCropsTypeBtn();
                this.OnReturnBtn();
            });
        }

        /// <summary>
        /// Every row built by LoadCropsTypeBtn is parented here, and this transform is also what
        /// gets cleared on each rebuild.
        /// </summary>
        [SerializeField] private RectTransform m_FarmWarehouseContentRectTransform;

        public override void InstallField()
        {
            base.InstallField();

            // The path is relative to this group's transform. If the child is missing, Find
            // returns null and calling GetComponent on it throws a NullReferenceException.
            this.m_FarmWarehouseContentRectTransform = this.Transform.Find("Viewport/FarmWarehouseContent").GetComponent<RectTransform>();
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
        /// Sets the parent panel that supplies the database, atlas, button prefab, title label and
        /// return button used throughout.
        /// </summary>
        public virtual void BindParent(FarmMainPanel parent) => this.m_Parent = parent;
    }
}
