/*
 * Runs a supermarket screen that offers a yearly selection of goods for each city, shows them as
 * buttons in a scroll list and sells them through a quantity dialog. On open,
 * LoadYearSupermarketGoods either restores a store saved under a prefix plus the city name or
 * rolls a new one with the fixed random source, then ShowItems builds one button per listed GUID.
 * The goods list and the SupermarketStore share one index order: discounted goods first, then
 * marked-up goods, then regular goods, with the store's two special counts marking the boundaries.
 * A button click opens OnBagItem, whose Buy option calls BuyItems, which checks money and stock,
 * buys, lowers stock and greys the button once nothing is left.
 */
using System.Collections.Generic;
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeStore;
using SecondLife.Game.LifeTask;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class SupermarketPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Looked up through localization on every read; used as the panel title and as the title
        /// of each tips dialog.
        /// </summary>
        private string                    PanelDialogTitle => CoreMain.Loc.GS("[Constant.LocStr.Supermarket]");
        /// <summary>
        /// These properties ask the container on every access instead of caching the instance.
        /// </summary>
        private IRepository               Repository       => App.Make<IRepository>();
        private ILifeDashboard            Dashboard        => App.Make<ILifeDashboard>();
        private IFixedRandom          FixedRandom => App.Make<IFixedRandom>();
        private IMessageBus               MessageBus       => App.Make<IMessageBus>();

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text                                                              = PanelDialogTitle;
            // Gives the scroll content's vertical layout 35 units of top padding and none on the
            // other sides.
            m_ScrollScrollRect.transform.Find("Viewport/Content").GetComponent<VerticalLayoutGroup>().padding = new RectOffset(0,0,35,0);
            itemDatabase                                                                                  = DatabaseSet.GetDatabase<ItemDatabase>();
            // Starts empty; the restore path refills this same list, while the generate path
            // replaces it with a new one.
            YearSupermarketGoods                                                                          = new List<Item>();
           
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Must run before ShowItems, which reads store and the goods list set here.
            LoadYearSupermarketGoods();
            ShowItems();
           
        }
        /// <summary>
        /// Prefix of the saved-state key; the current city name is appended to it.
        /// </summary>
        private static string YearData = "SupermarketYearData";
        /// <summary>
        /// Starts at -1 so that the first open rebuilds the selection unless the game time is
        /// itself -1.
        /// </summary>
        int                  Time      = -1;
        string               City;

        void LoadYearSupermarketGoods()
        {
            // The selection is rebuilt only when the game time or the current city changes. Reopening
            // the panel in the same year and city reuses the list and store already held in memory.
            if (Time != Dashboard.GameTime || City != LifePlayer.SelfPlayer.CurrentCityName)
            {
                Time = Dashboard.GameTime;
                City = LifePlayer.SelfPlayer.CurrentCityName;
                // Saved state is looked up per city, so each city keeps its own store; null means
                // nothing was saved under this key yet.
                object objYearSupermarket = Life.CurrentLife.GetTriggerBehaviorUserData(YearData + LifePlayer.SelfPlayer.CurrentCityName);
                if(objYearSupermarket!=null){
                    //有数据了
                    store = (SupermarketStore)objYearSupermarket;
                    //生成对象
                    YearSupermarketGoods.Clear();
                    // Rebuilds the goods in saved GUID order, which puts the discount, markup and
                    // regular blocks back at the indices the saved counts describe.
                    for (int i = 0; i < store.SellingItemGUID.Count; i++)
                    {
                        YearSupermarketGoods.Add(itemDatabase.GetSupermarketItemByGUID(store.SellingItemGUID[i]));
                    }
                    // Skips rolling, so the saved prices and remaining stock stay as they were.
                    return;
                }

                // The loop below treats the first special0Count entries of the returned list as
                // discounted and the next special1Count entries as marked up.
                int special0Count = FixedRandom.Range(1, 2);
                int special1Count = FixedRandom.Range(2, 3);
                List<Item> specialOption = itemDatabase.GetRandomSupermarketDiscountAndPriceMarkup(special0Count, special1Count);
                YearSupermarketGoods = specialOption;
                // Price tiers are given by position after this sort, so whichever items it leaves
                // first receive the discount.
                CustomHelper.SortExotic(YearSupermarketGoods);

                int           otherCount      = FixedRandom.Range(6, 7);
                List<SupermarketItem> supermarkets = itemDatabase.GetRandomSupermarket(otherCount);
                // Only the regular goods are shuffled, and they are appended after the specials so
                // the special blocks stay at the front.
                CustomHelper.RealRandomList(supermarkets);
                YearSupermarketGoods.AddRange(supermarkets);

                // The store keeps both counts so that ShowItems and later restores can find the
                // block boundaries.
                store = new SupermarketStore(EnumItemType.Snacks) {SpecialDisCount = special0Count, SpecialUpCount = special1Count};
                for (int i = 0; i < YearSupermarketGoods.Count; i++)
                {
                    //处理特价商品和价格上涨商品
                    double priceScale = 1;
                    int    maxCount   = 0;
                    // Example with a region price of 100: a discounted item costs 85 with a stock
                    // of 1, a marked-up item costs 120 and a regular item 100; the int cast
                    // truncates, so 99 × 0.85 = 84.15 becomes 84.
                    if (i < special0Count)
                    {
                        priceScale = 0.85;
                        maxCount   = 1;
                    }
                    else if (i < special0Count + special1Count)
                    {
                        priceScale = 1.2;
                    }
                    else
                    {
                        priceScale = 1f;
                    }

                    // Each branch reads the price and yearly purchase range from the matched type;
                    // an item matching none of the four types gets no price or stock entry, though
                    // its GUID is still listed.
                    if (YearSupermarketGoods[i] is SnacksItem snacksItem)
                    {
                        store.PriceDic.Add(snacksItem.GUID, (int) (snacksItem.Price.GetRegionPrice() * priceScale));
                        // maxCount stays 1 for discounted goods; all others draw a stock from the
                        // item's CanBuyNumEachYear pair.
                        if (maxCount == 0) maxCount                                      = FixedRandom.Range(snacksItem.CanBuyNumEachYear.x, snacksItem.CanBuyNumEachYear.y);
                        store.ProductStoreDic.Add(snacksItem.GUID, maxCount);
                    }
                    else if (YearSupermarketGoods[i] is BookItem bookItem)
                    {
                        store.PriceDic.Add(YearSupermarketGoods[i].GUID, (int) (bookItem.Price.GetRegionPrice() * priceScale));
                        if (maxCount == 0) maxCount                                      = FixedRandom.Range(bookItem.CanBuyNumEachYear.x, bookItem.CanBuyNumEachYear.y);
                        store.ProductStoreDic.Add(bookItem.GUID, maxCount);
                    }
                    else if (YearSupermarketGoods[i] is BagItem bagItem)
                    {
                        store.PriceDic.Add(YearSupermarketGoods[i].GUID, (int) (bagItem.Price.GetRegionPrice() * priceScale));
                        if (maxCount == 0) maxCount                                      = FixedRandom.Range(bagItem.CanBuyNumEachYear.x, bagItem.CanBuyNumEachYear.y);
                        store.ProductStoreDic.Add(bagItem.GUID, maxCount);
                    }
                    else if(YearSupermarketGoods[i] is SupermarketItem supermarketItem)
                    {
                        store.PriceDic.Add(supermarketItem.GUID, (int) (supermarketItem.Price.GetRegionPrice() * priceScale));
                        if (maxCount == 0) maxCount                                      = FixedRandom.Range(supermarketItem.CanBuyNumEachYear.x, supermarketItem.CanBuyNumEachYear.y);
                        store.ProductStoreDic.Add(supermarketItem.GUID, maxCount);
                    }
                    // GUIDs are kept in list order, which is the order the restore path rebuilds.
                    store.SellingItemGUID.Add(YearSupermarketGoods[i].GUID);
                }
                // Runs after every price and stock is filled in and before the store is saved.
                store.HandleTalent();
                // Saved under the per-city key that the restore path above reads on later opens.
                Life.CurrentLife.TriggerBehavior(YearData+LifePlayer.SelfPlayer.CurrentCityName, store,false);
            }
        }

        void ShowItems()
        {
            // Clearing first keeps a reopened panel from stacking a second set of buttons.
            ClearScrollAndCache();
            // Discounted and marked-up goods both get the special button style; only their store
            // prices differ.
            for (int i = 0; i < store.SpecialDisCount; i++)
            {
                ShowOneItem(i, true);
            }

            for (int i = store.SpecialDisCount; i < store.SpecialDisCount + store.SpecialUpCount; i++)
            {
                ShowOneItem(i, true);
            }

            // Stops at the GUID count, which equals the goods count in both the restore and
            // generate paths.
            for (int i = store.SpecialDisCount + store.SpecialUpCount; i < store.SellingItemGUID.Count; i++)
            {
                ShowOneItem(i, false);
            }
        }

        /// <summary>
        /// Builds one button for the goods at itemIndex, with its store price and tags, and greys
        /// it at once if its remaining stock is zero.
        /// </summary>
        void ShowOneItem(int itemIndex, bool isSpecial)
        {
            Item bag = YearSupermarketGoods[itemIndex];
            string name       = bag.Name;
            int    newPrice   = store.GetItemPrice(bag);
            // Snacks and books supply tag text; bags and plain supermarket items pass null.
            List<string> tagLstStr = new List<string>();
            if (bag is SnacksItem snacksItem)
            {
                tagLstStr = snacksItem.TagContent;
            }
            else if (bag is BookItem bookItem)
            {
                tagLstStr = bookItem.TagContent;
            }
            else if (bag is BagItem)
            {
                tagLstStr = null;
            }
            else if (bag is SupermarketItem)
            {
                tagLstStr = null;
            }

            // An empty tag list is treated the same as no tags.
            if (tagLstStr != null && tagLstStr.Count == 0)
            {
                tagLstStr = null;
            }

            Button shopBtn;
            shopBtn = LoadItemtButton(bag.Icon, name, newPrice, null, isSpecial, tagLstStr);

            // Clears any handler already on the button before binding this index.
            shopBtn.onClick.RemoveAllListeners();
            shopBtn.AddListenerWithAudio(() => { OnBagItem(itemIndex,  isSpecial, shopBtn); });

            // A sold-out item loses its click handler and switches to disabled sprites, a grey
            // price and the second icon tag.
            if (store.GetItemStoreLeftNum(bag) == 0)
            {
                shopBtn.onClick.RemoveAllListeners();
                shopBtn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                shopBtn.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                shopBtn.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                shopBtn.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                string tagStr=GetTagBgName(null);
                
                // Wraps the existing price text in a grey color tag instead of replacing it.
                shopBtn.transform.Find(tagStr+"/Price").GetComponent<TextMeshProUGUI>().text =
                    "<color=#565656>" + shopBtn.transform.Find(tagStr+"/Price").GetComponent<TextMeshProUGUI>().text +
                    "</color>";
                shopBtn.transform.Find("Icon/tag1").gameObject.SetActive(false);
                shopBtn.transform.Find("Icon/tag2").gameObject.SetActive(true);
                shopBtn.transition = Selectable.Transition.None;
            }
        }

        /// <summary>
        /// Opens the purchase dialog for one item, with a quantity control when stock remains and
        /// only a sold-out notice and Cancel otherwise.
        /// </summary>
        void OnBagItem(int itemIndex, bool isSpecial,  Button button)
        {
            Item bag = YearSupermarketGoods[itemIndex];

            // Marked-up goods also get the sale title because isSpecial is true for both special
            // blocks.
            string name  = isSpecial ? string.Format(CoreMain.Loc.GS("[SnackStore.SnackSale]"), bag.Name) : bag.Name;
            int        singlePrice = store.GetItemPrice(bag);
            TextMeshProUGUI cost     = null;
            Button          buy      = null;
            int             count    = 1;
            int             finalNum = count;
            int             itemNum = store.GetItemStoreLeftNum(bag);
            // The unit comes from the item type unless the item defines its own.
            string ItemUnit = descriptionDatabase.ItemUnit[bag.ItemType];
            if (bag.IsSpecialUnit)
            {
                ItemUnit = bag.SpecialUnit;
            }
            var dialogObj = DialogFactory.Dialog()
                                         .SetTitle(name)
                                         .AddImageReferenceAfterTitle(bag.Icon, 280, true)
                                         .AddText(bag.Desc)
                                         .AddText(string.Format(CoreMain.Loc.GS("[RealEstatePanel.SellPriceFormat]"), CustomHelper.MoneyFormat(singlePrice)), "ItemPriceBox")
                                         .AddText(string.Format(CoreMain.Loc.GS("[BookStore.StockFormat]") + ItemUnit, itemNum));
            if (itemNum > 0)
            {
                // The control runs from 0 to the remaining stock and starts at 1; at price 85,
                // choosing 3 shows a total of 255, and choosing 0 disables Buy.
                dialogObj.AddItemInfoCountControl(count, 0, itemNum, count => {
                                                      finalNum       = (int) count;
                                                      cost.text = string.Format(CoreMain.Loc.GS("[BookStore.BuyFormat]"), finalNum, ItemUnit,  CustomHelper.MoneyFormat(finalNum * singlePrice));
                                                      if (buy != null) buy.interactable = finalNum > 0;
                                                  }, out _)
                         .AddText(string.Format(CoreMain.Loc.GS("[BookStore.TotalMoneyFormat]"), CustomHelper.MoneyFormat(finalNum * singlePrice)), out cost)
                         .AddOption(ConstantVariable.Constant.LocStr.Buy, EnumEventType.Game, out buy,
                                    () => { BuyItems(bag, singlePrice, finalNum,button); })
                         .AddOption(ConstantVariable.Constant.LocStr.Cancel);
                // cost is assigned by the AddText above through its out parameter, so the first
                // text is set here; after that the callback keeps it current, and Buy reads
                // finalNum when it is clicked.
                cost.text = string.Format(CoreMain.Loc.GS("[BookStore.BuyFormat]"), finalNum, ItemUnit, CustomHelper.MoneyFormat(finalNum * singlePrice));
            }
            else
            {
                dialogObj.AddText(CoreMain.Loc.GS("[BookStore.SoldOut]")).AddOption(ConstantVariable.Constant.LocStr.Cancel);
            }

            dialogObj.Show(EnumDialogPriorityType.ActivityEnd);
        }

        private ItemDatabase     itemDatabase;
        private List<Item>    YearSupermarketGoods;
        private SupermarketStore store;
        /// <summary>
        /// Completes a purchase for num units at singlePrice and updates the store and the button
        /// that was clicked.
        /// </summary>
        public void BuyItems( Item bag, int singlePrice, int num, Button btn)
        {
            // A zero total skips the money check; with 200 money, 3 × 85 = 255 shows the
            // cannot-pay tip.
            if (LifePlayer.SelfPlayer.Money.Value < singlePrice * num && singlePrice * num > 0)
            {
                DialogFactory.Dialog(EnumDialogType.Tips).SetTitle(PanelDialogTitle)
                             .AddText(string.Format(CoreMain.Loc.GS("[SnackStore.CantPay]"), bag.Name))
                             .Show(EnumDialogPriorityType.ActivityEnd);
                return;
            }
            if (store.ProductStoreDic[bag.GUID] == 0)
            {
                DialogFactory.Dialog(EnumDialogType.Tips).SetTitle(PanelDialogTitle)
                             .AddText(CoreMain.Loc.GS("[SnackStore.NoStoreNum]"))
                             .Show(EnumDialogPriorityType.ActivityEnd);
                return;
            }
            string ItemUnit         = descriptionDatabase.ItemUnit[bag.ItemType];
            if (bag.IsSpecialUnit)
            {
                ItemUnit = bag.SpecialUnit;
            }
            // Stock and the button change only when BuyItem reports success.
            if (Life.CurrentLife.BuyItem(bag.Name, bag, singlePrice, num))
            {
                DialogFactory.Dialog(EnumDialogType.Tips).SetTitle(PanelDialogTitle)
                             .AddText(string.Format(CoreMain.Loc.GS("[BuyItem.BuySuccessFormat]"),
                                                    new object[] {num, ItemUnit, bag.Name, CustomHelper.MoneyFormat(singlePrice * num)}))
                             .Show(EnumDialogPriorityType.ActivityEnd);

                // Lowers the stock first, so GetItemStoreLeftNum can see the new count.
                store.ProductStoreDic[bag.GUID] -= num;
                // Applies the same greyed-out look that ShowOneItem gives sold-out goods when the
                // panel is built.
                if (store.ProductStoreDic[bag.GUID] == 0 && store.GetItemStoreLeftNum(bag) == 0)
                {
                    btn.onClick.RemoveAllListeners();
                    btn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                    btn.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                    btn.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                    btn.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                    string tagStr=GetTagBgName(null);
                    btn.transform.Find(tagStr+"/Price").GetComponent<TextMeshProUGUI>().text =
                        "<color=#565656>" + btn.transform.Find(tagStr+"/Price").GetComponent<TextMeshProUGUI>().text +
                        "</color>";
                    btn.transform.Find("Icon/tag1").gameObject.SetActive(false);
                    btn.transform.Find("Icon/tag2").gameObject.SetActive(true);
                    btn.transition = Selectable.Transition.None;
                }

                Life.CurrentLife.TriggerBehavior(YearData, store,false);
                // Reports the purchase with its item type to the achievement task checks.
                App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.CheckSupermarketFunction, EnumMarketFunction.BuyItem, bag.ItemType);
            }
        }

    }
}
