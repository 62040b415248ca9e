/*
 * Runs a pharmacy shop panel that restocks a random set of medicines for each game time value and
 * city, then lists them as buttons after a weight-check entry. The restocked stock is stored
 * through Life.CurrentLife's trigger-behavior user data, keyed by YearData plus the city name, so
 * reopening the shop reloads the same store. StoreData (prices, remaining stock, selling GUIDs)
 * and YearMedicines (item definitions, read by position) are shared by display, the quantity
 * dialog and BuyItems. OnOpen must run LoadYearOnMedicine before ShowItems, because ShowItems
 * reads both fields.
 */
using CatLib;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeStore;
using SecondLife.Game.LifeTask;
using SecondLife.Helper;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using Wingjoy.Framework.Runtime;
using SecondLife.Game.LifeAudio;

namespace HotFixUIForm
{
    /// <summary>
    /// 药店
    /// </summary>
    [UIPrefabName("GeneralActivityUIForm")]
    public class PharmacyPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Holds the price, remaining stock and selling GUID for each medicine on offer; the
        /// buttons, the quantity dialog and BuyItems all read it, and BuyItems lowers its stock.
        /// </summary>
        PharmacyStore StoreData;
        /// <summary>
        /// Medicine definitions for the current stock, looked up by the index that ShowItems passes
        /// to each button.
        /// </summary>
        List<MedicineItem> YearMedicines;
        /// <summary>
        /// Key prefix for the stored store data; LoadYearOnMedicine appends the current city name
        /// when it reads and writes.
        /// </summary>
        static string YearData = "PharmacyPanelYearData";

        /// <summary>
        /// Used as the panel title and as the title of every purchase-result dialog.
        /// </summary>
        private string PanelDialogTitle => CoreMain.Loc.GS("[PharmacyPanel.pharmacy]");

        /// <summary>
        /// Each access resolves the service from the container again; none of them is cached in a
        /// field.
        /// </summary>
        private IRepository Repository => App.Make<IRepository>();
        private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();
        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();
        private IMessageBus MessageBus => App.Make<IMessageBus>();

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = PanelDialogTitle;
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Must come before ShowItems, which reads StoreData and YearMedicines.
            LoadYearOnMedicine();
            ShowItems();
        }

        /// <summary>
        /// 加载当前年月的Item
        /// </summary>
        int Time = -1;
        /// <summary>
        /// Time and City remember the last restock; the starting values -1 and null make the first
        /// open always load or generate a store.
        /// </summary>
        string City = null;
        private void LoadYearOnMedicine()
        {
            // Restocking runs at most once per game time value and city per panel instance; reopening
            // within the same time and city keeps the list, stock and prices already held in memory.
            if (Time != Dashboard.GameTime || City != LifePlayer.SelfPlayer.CurrentCityName)
            {
                Time = Dashboard.GameTime;
                City = LifePlayer.SelfPlayer.CurrentCityName;
                // A non-null result means this city already has a stored store, which is reused
                // instead of restocking.
                var getData = Life.CurrentLife.GetTriggerBehaviorUserData(YearData + LifePlayer.SelfPlayer.CurrentCityName);
                if (getData != null)
                {
                    StoreData = (PharmacyStore)getData;
                    // Rebuilds the definitions from the database, keeping only the stored GUIDs;
                    // the list follows database order, not SellingItemGUID order.
                    YearMedicines = DatabaseSet.GetDatabase<ItemDatabase>().Medicines.TypedValues<MedicineItem>().FindAll(bag => StoreData.SellingItemGUID.Contains(bag.GUID));
                    return;
                }

                // The number of medicines is drawn by FixedRandom.Range(3, 5), and
                // GetRandomMedicines picks that many.
                YearMedicines = DatabaseSet.GetDatabase<ItemDatabase>().GetRandomMedicines(FixedRandom.Range(3, 5));
                // Sorts with MedicineItem's own comparison before the GUID lists are built, so
                // SellingItemGUID gets the same order.
                YearMedicines.Sort();
                StoreData = new PharmacyStore(EnumItemType.Drugstore);
                for (int i = 0; i < YearMedicines.Count; i++)
                {
                    // The medicine price is cast to int, so any fraction is dropped.
                    StoreData.PriceDic.Add(YearMedicines[i].GUID, ((int)YearMedicines[i].Price.GetMedicinePrice()));
                    // Starting stock is drawn between the item's CanBuyNumEachYear x and y.
                    StoreData.ProductStoreDic.Add(YearMedicines[i].GUID, FixedRandom.Range(YearMedicines[i].CanBuyNumEachYear.x, YearMedicines[i].CanBuyNumEachYear.y));
                    StoreData.SellingItemGUID.Add(YearMedicines[i].GUID);
                }

                // Called only after all three collections hold every medicine.
                StoreData.HandleTalent();
                // Stores under the city key, so the next open in this city finds it at the lookup
                // above.
                Life.CurrentLife.TriggerBehavior(YearData + LifePlayer.SelfPlayer.CurrentCityName, StoreData, false);
            }
        }
        /// <summary>
        /// 显示Item
        /// </summary>
        private void ShowItems()
        {
            // Clears the old buttons first; without this, each reopen would add the list again.
            ClearScrollAndCache();
            // The weight entry is created first, so it comes before the medicines.
            LoadWeigh();
            // Passes the index, not the item; the click handler looks up YearMedicines[itemIndex]
            // when it runs.
            for (int i = 0; i < StoreData.SellingItemGUID.Count; i++)
                ShowOneItem(i, false);
        }
        /// <summary>
        /// 加载Item
        /// </summary>
        private void ShowOneItem(int itemIndex, bool isSpecial)
        {
            var item = YearMedicines[itemIndex];
            // ShowItems always passes false, so the plain name is shown; true would wrap the name
            // in the sale format.
            string itemName = isSpecial ? string.Format(CoreMain.Loc.GS("[SnackStore.SnackSale]"), item.Name) : item.Name;
            var itemPrice = StoreData.GetItemPrice(item);
            var btn = LoadItemtButton(item.Icon, itemName, itemPrice, null, isSpecial);
            // Clears listeners before adding one, so listeners do not pile up on the button.
            btn.onClick.RemoveAllListeners();
            btn.AddListenerWithAudio(() => OnMedicineItem(itemIndex, isSpecial, btn));

            int storeLeftNum = StoreData.GetItemStoreLeftNum(item);
            // A sold-out item gets the disabled look and loses its listener, so clicking it does
            // nothing.
            if (storeLeftNum == 0)  //售空
            {
                btn.onClick.RemoveAllListeners();
                btn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                btn.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                btn.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                btn.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                string tagBgName = GetTagBgName(null);

                // Wraps the existing price text in a grey color tag; GetTagBgName(null) chooses
                // which tag background holds the price label.
                btn.transform.Find(tagBgName + "/Price").GetComponent<TextMeshProUGUI>().text = "<color=#565656>" + btn.transform.Find(tagBgName + "/Price").GetComponent<TextMeshProUGUI>().text + "</color>";
                btn.transform.Find("Icon/tag1").gameObject.SetActive(false);
                btn.transform.Find("Icon/tag2").gameObject.SetActive(true);
                btn.transition = Selectable.Transition.None;
            }
        }
        private void OnMedicineItem(int itemIndex, bool isSpecial, Button button)
        {
            var luckyItem = YearMedicines[itemIndex];
            string itemName = isSpecial ? string.Format(CoreMain.Loc.GS("[SnackStore.SnackSale]"), luckyItem.Name) : luckyItem.Name;
            var singlePrice = StoreData.GetItemPrice(luckyItem);

            TextMeshProUGUI cost = null;
            Button buy = null;
            int num = 1;
            // Captured by the count-control callback and the Buy option, so Buy uses the count
            // last chosen.
            int backupNum = num;

            // Caps the count control at the remaining stock.
            var maxCount = StoreData.GetItemStoreLeftNum(luckyItem);
            // The unit comes from the item type, unless the item defines a special unit.
            var unit = descriptionDatabase.ItemUnit[luckyItem.ItemType];
            if (luckyItem.IsSpecialUnit)
                unit = luckyItem.SpecialUnit;

            DialogObject dialog = DialogFactory.Dialog(EnumDialogType.Item).SetTitle(itemName)
                .AddImageReferenceAfterTitle(luckyItem.Icon)
                .AddText(luckyItem.Desc)
                .AddText(string.Format(CoreMain.Loc.GS("[RealEstatePanel.SellPriceFormat]"), CustomHelper.MoneyFormat((int)singlePrice)), "ItemPriceBox")
                .AddText(string.Format(CoreMain.Loc.GS("[BookStore.StockFormat]") + unit, maxCount))
                ;

            if (maxCount > 0)
            {
                // The count runs from 0 to maxCount and starts at 1. Each change redraws the
                // total; for example, 3 × 120 shows 360. A count of 0 disables Buy.
                dialog.AddItemInfoCountControl(num, 0, maxCount, (count) =>
                {
                    backupNum = (int)count;
                    cost.text = string.Format(CoreMain.Loc.GS("[BookStore.BuyFormat]"), backupNum, unit, CustomHelper.MoneyFormat((int)(backupNum * singlePrice)));
                    // buy is only assigned by the later AddOption in the chain, so callbacks that
                    // run earlier must skip it.
                    if (buy != null)
                        buy.interactable = (backupNum > 0);
                }, out var _)
                .AddText(string.Format(CoreMain.Loc.GS("[BookStore.TotalMoneyFormat]"), CustomHelper.MoneyFormat((int)(backupNum * singlePrice))), out cost, false, TextAlignmentOptions.Center, 700f)
                .AddOption(Constant.LocStr.Buy, EnumEventType.Event1, out buy,
                    () =>
                    {
                        // Buys with backupNum read at click time.
                        BuyItems(luckyItem, singlePrice, backupNum, button);
                    }
                    , true, true)
                .AddOption(Constant.LocStr.Cancel).Show();

                // Replaces the first total text with the same buy format the callback uses, so the
                // first view matches later updates.
                cost.text = string.Format(CoreMain.Loc.GS("[BookStore.BuyFormat]"), backupNum, unit, CustomHelper.MoneyFormat((int)(backupNum * singlePrice)));
            }
            else
                dialog.AddText(CoreMain.Loc.GS("[BookStore.SoldOut]"))
                    .AddOption(Constant.LocStr.Cancel)
                    .Show();
        }

        /// <summary>
        /// 购买商品
        /// </summary>
        public void BuyItems(Item bag, int singlePrice, int num, Button btn)
        {
            // Only priced items are checked for money; for example, price 50 × 3 = 150 against 120
            // money shows the cannot-pay dialog.
            if (singlePrice > 0 && LifePlayer.SelfPlayer.Money.Value < (singlePrice * num))
            {
                DialogFactory.Dialog().SetTitle(PanelDialogTitle)
                    .AddText(string.Format(CoreMain.Loc.GS("[SnackStore.CantPay]"), bag.Name))
                    .Show();
            }

            else if (StoreData.ProductStoreDic[bag.GUID] == 0)
            {
                // Reached when the stock dictionary already holds zero for this GUID.
                DialogFactory.Dialog().SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[SnackStore.NoStoreNum]"))
                    .Show();
            }
            else if (Life.CurrentLife.BuyItem(bag.Name, bag, singlePrice, num, "", false))
            {
                // BuyItem returned true, so stock is lowered only after a successful purchase.
                DialogFactory.Dialog().SetTitle(PanelDialogTitle)
                    .AddText(string.Format(CoreMain.Loc.GS("[SnackStore.BuySuccessFormat]"), num, bag.Name, CustomHelper.MoneyFormat(singlePrice * num)))
                    .Show();

                // 减少商品库存
                StoreData.ProductStoreDic[bag.GUID] -= num;
                // Needs both the dictionary count and GetItemStoreLeftNum at zero before applying
                // the same sold-out look as ShowOneItem.
                if (StoreData.ProductStoreDic[bag.GUID] == 0 && StoreData.GetItemStoreLeftNum(bag) == 0)
                {
                    btn.onClick.RemoveAllListeners();
                    btn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                    btn.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                    btn.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                    btn.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                    string tagBgName = GetTagBgName(null);
                    btn.transform.Find(tagBgName + "/Price").GetComponent<TextMeshProUGUI>().text = "<color=#565656>" + btn.transform.Find(tagBgName + "/Price").GetComponent<TextMeshProUGUI>().text + "</color>";
                    btn.transform.Find("Icon/tag1").gameObject.SetActive(false);
                    btn.transform.Find("Icon/tag2").gameObject.SetActive(true);
                    btn.transition = Selectable.Transition.None;
                }

                // Stores the updated StoreData through TriggerBehavior under the YearData key.
                Life.CurrentLife.TriggerBehavior(YearData, StoreData, false);
                // Reports a market purchase of this item type for achievement task checks.
                App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.Market, EnumMarketFunction.Buy, bag.ItemType);
            }
        }
        /// <summary>
        /// 加载体重
        /// </summary>
        private void LoadWeigh()
        {
            // The weight entry has price 0; clicking it shows the player's weight from
            // CalPlayerWeight with two decimals.
            LoadItemtButton(DatabaseSet.GetDatabase<ItemDatabase>().Weight, CoreMain.Loc.GS("[PharmacyPanel.weight]"), 0,
                () =>
                {
                    DialogFactory.Dialog().SetTitle(CoreMain.Loc.GS("[PharmacyPanel.weight]")).AddText(string.Format(CoreMain.Loc.GS("[PharmacyPanel.satietyFormat]"), AlgorithmHelper.CalPlayerWeight(LifePlayer.SelfPlayer).ToString("f2"))).Show();
                });
        }
    }
}
