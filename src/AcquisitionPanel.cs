/*
 * Builds a buying-station list of the local player's crop harvests, where each row shows how old
 * the harvest is, how much is held, a unit price and a button to sell. OnInit loads the row
 * prefabs and the farming database once. OnOpen reads the optional filter and stall settings from
 * userData and calls LoadMarketItems to rebuild the scroll content. A row's button opens
 * ShowDiaSellCrops, and confirming a sale raises the sell event and rebuilds the list with the
 * same isStall and filter values.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDialog;
using SecondLife.UI;
using SecondLife.Helper;
using SecondLife.API;
using System.Collections.Generic;
using System.Linq;
using System;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeFarm;
using SecondLife.Game.LifeAudio;
using TMPro;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class AcquisitionPanel : GeneralActivityUIForm
    {
        public GameObject acquisitionItem;
        public FarmingSeriesDatabase farmingSeriesDatabase;
        /// <summary>
        /// Names of crops that may appear in the list; null lets every held harvest through.
        /// </summary>
        public List<string> limitCropsHarvests;
        public GameObject warehouseEmptyItem;
        public bool isStall;
        /// <summary>
        /// Header prefab that comes from the caller and is shown above the rows only in stall mode.
        /// </summary>
        public GameObject cropsPriceItem;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            m_TitleLabelTextMeshProUGUI.text = "收购处";

            acquisitionItem = DatabaseSet.GetAsset<GameObject>("AcquisitionItem");
            warehouseEmptyItem = DatabaseSet.GetAsset<GameObject>("WarehouseEmptyItem");          
            farmingSeriesDatabase = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // This is reset before userData is read, so opening with null userData always gives
            // the non-stall price and no header.
            isStall = false;

            if (userData != null)
            {
                // userData must be a List<object> laid out as [0] name filter, [1] stall flag and
                // [2] header prefab; any other shape makes these casts throw.
                limitCropsHarvests = (List<string>)(((List<object>)userData)[0]);
                cropsPriceItem = (GameObject)(((List<object>)userData)[2]);
                isStall = (bool)(((List<object>)userData)[1]);
               
            }
            else
            {
                limitCropsHarvests = null;
            }

            LoadMarketItems();
        }

        private void LoadMarketItems()
        {
            // Clears old rows first, because this method is called again after every sale.
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);

            LifePlayer self = LifePlayer.SelfPlayer;
            var items = self.HoldFarmData;

            bool noContent = true;

            // In stall mode the header is added even when no rows follow, so it sits above the
            // empty-state item.
            if (isStall)
            {
                GameObject go = Instantiate(cropsPriceItem, m_ScrollScrollRect.content);
            }

            for (int i = 0; i < self.HoldCropsHarves.Count; i++)
            {
                CropsHarvestData data = LifePlayer.SelfPlayer.HoldCropsHarves[i];

                var info = farmingSeriesDatabase.GetCropsDataByName(data.Name);

                string unit = farmingSeriesDatabase.GetCropsUnit(data.CropsType);

                // Rows whose crop name is not in the filter are skipped and leave noContent
                // unchanged.
                if (limitCropsHarvests != null && !limitCropsHarvests.Contains(data.Name))
                {
                    continue;
                }

                Transform t = Instantiate(acquisitionItem, m_ScrollScrollRect.content).transform;

                CustomHelper.LoadSprite(info.Icon, t.Find("IconBg/Icon").GetComponent<Image>(), new Vector2(143, 123)).Forget();

                // Age 0, 1 and 2 get their own fixed wording, and larger ages put the number of
                // years into the text.
                string seedNameText = string.Empty;
                if (data.Age == 0)
                {
                    seedNameText = string.Format("今年产{0}", data.Name);
                }
                else if (data.Age == 1)
                {
                    seedNameText = string.Format("去年产{0}", data.Name);
                }
                else if (data.Age == 2)
                {
                    seedNameText = string.Format("前年产{0}", data.Name);
                }
                else
                {
                    seedNameText = string.Format("{0}年前产{1}", data.Age, data.Name);
                }

                t.Find("NameLable").GetComponent<TextMeshProUGUI>().text = seedNameText;

                t.Find("CountLable").GetComponent<TextMeshProUGUI>().text = string.Format("{0}{1}", data.HarvestCount, unit);

                // Element 1 of the crop's price trend is scaled by the harvest's time coefficient.
                // For example, a trend of 100 with a coefficient of 1.2 gives 120 at a stall, and
                // 120 × 0.85 = 102 otherwise.
                int price = CustomHelper.Round(Life.CurrentLife.CropsPriceTrend[data.Name][1] * data.TimeCoefficient);

                if (!isStall)
                {
                    price = CustomHelper.Round(Life.CurrentLife.CropsPriceTrend[data.Name][1] * data.TimeCoefficient * 0.85f);
                }

                t.Find("PriceLable").GetComponent<TextMeshProUGUI>().text = "收购价:" + CustomHelper.MoneyFormat(price) + "元/" + unit;

                //添加点击事件,打开售卖
                CustomHelper.AddListenerWithAudio(t.Find("Button").GetComponent<Button>(), () =>
                {
                    // data, seedNameText and price are declared inside the loop, so each button
                    // keeps its own row's values.
                    ShowDiaSellCrops(seedNameText, data, info, price);
                });

                noContent = false;
            }

            //特殊处理处理没有可卖作物情况
            if (noContent)
            {
                GameObject empty = Instantiate(warehouseEmptyItem, m_ScrollScrollRect.content);

                if (isStall)
                {
                    empty.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = ("你没有当前摊位可收购的作物");
                }
                else
                {
                    empty.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = ("当前没有可以收购的作物");
                }
            }
        }

        private void ShowDiaSellCrops(string name, CropsHarvestData data, Crops info, int price)
        {
            string unit = farmingSeriesDatabase.GetCropsUnit(data.CropsType);
            DialogObject diaDescribe = 
                DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.FarmCrops, EnumActivitiesType.None, EnumAnimType.Scale).SetTitle("收购")
                .AddImageReferenceWithStyle(info.Icon, EnumDialogStyle.FarmCrops, 0)
                .AddText(string.Format("当前拥有{0}{1}{2},请问此次要出售多少{3}?", data.HarvestCount, unit, name, unit));

            TextMeshProUGUI priceText = null;
            // Starts at 1 to match the count control's starting value and the first price text.
            long sellCount = 1;

            diaDescribe.AddCountControl(1, 1, data.HarvestCount, (sell) =>
            {
                sellCount = sell;
                // priceText is filled by AddTextOut further along this chain, and that happens
                // before the user can change the count. For example, a price of 102 with 5
                // selected shows 510.
                priceText.text = string.Format("出售可得: {0}元", CustomHelper.MoneyFormat(price * sellCount));
            }, out CountControl countControl)
            .AddTextOut(string.Format("出售可得: {0}元", CustomHelper.MoneyFormat(price)),out priceText)
            .AddOption(ConstantVariable.Constant.LocStr.OK, () =>
            {
                // The unit price is passed along with the count, so the total is not worked out
                // here. The list is rebuilt afterward so rows show the new holdings.
                LifeEventHelper.FarmSellHarvestModifyEvent(LifePlayer.SelfPlayer, data.GUID, data.Name, data.TimeOut, (int)sellCount, price);
                LoadMarketItems();
            })
            .AddOption(ConstantVariable.Constant.LocStr.Cancel)
            .Show(EnumDialogPriorityType.Up, null, EnumSfxAudio.open_book);
        }
    }
}
