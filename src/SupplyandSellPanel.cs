/*
 * Builds the supply-and-sales co-op screen: three navigation buttons, then the year's shop goods
 * and the year's crop seeds, each opening a purchase dialog. LoadAllBtn is the entry point and
 * runs its steps in a fixed order. LoadMarketItems clears the scroll content, the goods and seed
 * loaders append to it, and ShowItems runs last because it reads the YearStallGoods list and the
 * store filled before it. The goods, prices and yearly purchase limits live in a SupermarketStore
 * saved through Life.CurrentLife trigger-behavior data. Buying lowers the store's stock counts,
 * and buying seeds rebuilds the whole list.
 */
using System;
using System.Collections.Generic;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeFarm;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeStore;
using SecondLife.Game.LifeTask;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using Selectable = UnityEngine.UI.Selectable;
using Object = UnityEngine.Object;
using Random = System.Random;
using LifeDatabase = SecondLife.Game.LifeDatabase;
using LifeItem = SecondLife.Game.LifeItem;
using ConstantVariable = SecondLife.Definition.ConstantVariable;

namespace HotFixUIForm
{
    /// <summary>
    /// Binds this form to the prefab named in the attribute.
    /// </summary>
    [UIPrefabName("GeneralActivityUIForm")]
    public class SupplyandSellPanel : GeneralActivityUIForm
    {
        private LifeDatabase.ItemDatabase itemDatabase;
        /// <summary>
        /// Kept index-aligned with store.SellingItemGUID: ShowItems, ShowOneItem and OnBagItem use
        /// one index for both, so the two must be filled in the same order.
        /// </summary>
        private List<LifeItem.Item> YearStallGoods;
        /// <summary>
        /// Holds prices, remaining yearly stock and the special-item counts for the goods in
        /// YearStallGoods.
        /// </summary>
        private SupermarketStore store;
        private string PanelDialogTitle => CoreMain.Loc.GS("[Constant.LocStr.Supermarket]"); //超市
        /// <summary>
        /// Loaded once in OnInit and instantiated after the navigation buttons as a spacer.
        /// </summary>
        public GameObject stallLine;
        public FarmingSeriesDatabase farmingSeriesDatabase;
        /// <summary>
        /// These properties resolve the service from the container on every access rather than
        /// caching it.
        /// </summary>
        private IRepository Repository => App.Make<IRepository>();

        private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();

        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();

        private IMessageBus MessageBus => App.Make<IMessageBus>();

        /// <summary>
        /// Runs before any OnOpen. YearStallGoods is created here so LoadYearSupermarketGoods can
        /// Clear it on the first rebuild.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            itemDatabase = LifeDatabase.DatabaseSet.GetDatabase<LifeDatabase.ItemDatabase>();
            // Sets a literal title over whatever the base form shows.
            m_TitleLabelTextMeshProUGUI.text = "供销社";
            stallLine = LifeDatabase.DatabaseSet.GetAsset<GameObject>("StallLine");
            YearStallGoods = new List<LifeItem.Item>();
            farmingSeriesDatabase = LifeDatabase.DatabaseSet.GetDatabase<LifeDatabase.FarmingSeriesDatabase>();
        }

        /// <summary>
        /// Rebuilds every button each time the panel opens, so listeners and stock styling come
        /// from the current store state.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            LoadAllBtn();
        }

        private void LoadMarketItems()
        {
            // Evaluated once per rebuild and captured by the hall button's lambda, so a change in
            // farm level is only seen after LoadAllBtn runs again. While CustomHelper.DebugClose
            // is false, the hall is open regardless of level.
            bool isOpen = LifePlayer.SelfPlayer.HoldFarmData.Level >= 3 ||
                          (int)LifePlayer.SelfPlayer.HoldFarmData.FameLevel >= 1 ||
                          !CustomHelper.DebugClose; //京城村名气等级达到铜星或者三级农场解锁
            // Must come first in LoadAllBtn, because every later loader only appends buttons to
            // the same scroll content.
            ClearScrollAndCache();

            //洽谈大厅
            LoadGenericButton(iconAtlas.GetSprite("Img_VillageMaket_Negotiation"),
                "洽谈大厅", () =>
                {
                    if (isOpen)
                    {
                        CoreHotFix.UI.Open<NegotiationHallPanel>();
                        App.Make<AudioManager>().Play(EnumSfxAudio.MaterialClick);
                    }
                    else
                    {
                        var dialogObject = DialogObjectExtensions.AddText(
                            DialogObjectExtensions.SetTitle(
                                DialogFactory.Dialog(), "洽谈大厅"),
                            $"需要三级农场或者农场名气等级达到铜星才可以解锁洽谈大厅！");
                        dialogObject.Show(EnumDialogPriorityType.Important_1, null, EnumSfxAudio.Back,
                            dialogFadeTimeColse: false);
                    }
                });
            //收购处
            LoadGenericButton(iconAtlas.GetSprite("Img_VillageMaket_Sub"), "收购处",
                () =>
                {
                    CoreHotFix.UI.Open<AcquisitionPanel>();
                    App.Make<AudioManager>().Play(EnumSfxAudio.MaterialClick);
                }, sfxAudio: EnumSfxAudio.Popup);
            //市场指导处
            LoadGenericButton(iconAtlas.GetSprite("Img_VillageMaket_Guide"), "市场指导处",
                () =>
                {
                    CoreHotFix.UI.Open<MarketGuidePanel>();
                    App.Make<AudioManager>().Play(EnumSfxAudio.MaterialClick);
                }, sfxAudio: EnumSfxAudio.Popup);
            // 设置间距~
            Object.Instantiate(stallLine, m_ScrollScrollRect.content);
        }
        
        /// <summary>
        /// Prefix of the trigger-behavior key; LoadYearSupermarketGoods reads and writes it
        /// combined with the current city name.
        /// </summary>
        private static string YearData = "StallGoods";
        /// <summary>
        /// The -1 start value makes the first LoadYearSupermarketGoods call rebuild, as long as
        /// GameTime never equals -1. City starting null does the same for the city check.
        /// </summary>
        private int Time = -1;
        private string City;

        /// <summary>
        /// 加载当年的超市商品
        /// </summary>
        private void LoadYearSupermarketGoods()
        {
            // The year's goods are rebuilt only when the game time or the current city changes, so
            // reopening the panel or buying seeds within the same year and city reuses the cached
            // list and store instead of rolling new goods.
            if (Time != Dashboard.GameTime || City != LifePlayer.SelfPlayer.CurrentCityName)
            {
                Time = Dashboard.GameTime;
                City = LifePlayer.SelfPlayer.CurrentCityName;

                YearStallGoods.Clear();
                // A non-null result means a store for this key was saved earlier, so its goods are
                // restored instead of rolled.
                var data = Life.CurrentLife.GetTriggerBehaviorUserData(YearData +LifePlayer.SelfPlayer.CurrentCityName);
                if (data != null)
                {
                    // Rebuilds the item list from the saved GUIDs in their saved order, which
                    // keeps the index alignment with SellingItemGUID.
                    store = (SupermarketStore)data;
                    for (int i = 0; i < store.SellingItemGUID.Count; i++)
                    {
                        YearStallGoods.Add(itemDatabase.GetStallItemByGUID(store.SellingItemGUID[i]));
                    }
                }
                else
                {
                    // The goods count comes from FixedRandom with bounds 5 and 8 and is passed on
                    // as the number of stall items to draw.
                    var goodsCount = FixedRandom.Range(5, 8);
                    var list =
                        itemDatabase.GetRandomStallItems(
                            goodsCount);
                    // Shuffles the list, then SortExotic reorders it. The resulting order becomes
                    // both the display order and the order of SellingItemGUID.
                    CustomHelper.RealRandomList(list);
                    CustomHelper.SortExotic(list);
                    YearStallGoods.AddRange(list);
                    //限购数量随机
                    store = new SupermarketStore(EnumItemType.DryGoods)
                    {
                        SpecialDisCount = 0,
                        SpecialUpCount = 0
                    };
                    // Registers a price and a yearly purchase limit under each item's GUID. An
                    // item that matches none of the five type checks gets no price or stock entry,
                    // but its GUID is still added below.
                    for (var j = 0; j < YearStallGoods.Count; j++)
                    {
                        // priceRate 1.0 leaves the regional price as is, and the int cast
                        // truncates it: a regional price of 12.7 is stored as 12. limitNum starts
                        // at 0, so each branch always rolls a limit.
                        double priceRate = 1.0;
                        int limitNum = 0;
                        if (YearStallGoods[j] is SnacksItem snacksItem)
                        {
                            store.PriceDic.Add(snacksItem.GUID, (int)(snacksItem.Price.GetRegionPrice() * priceRate));
                            // The yearly limit is drawn from the item's CanBuyNumEachYear range,
                            // using x as the lower and y as the upper bound.
                            if (limitNum == 0)
                                limitNum = FixedRandom.Range(snacksItem.CanBuyNumEachYear.x,
                                    snacksItem.CanBuyNumEachYear.y);
                            // Dictionary.Add throws on a repeated key, so the rolled list must not
                            // contain the same GUID twice.
                            store.ProductStoreDic.Add(snacksItem.GUID, limitNum);
                        }
                        else if (YearStallGoods[j] is BookItem bookItem)
                        {
                            store.PriceDic.Add(YearStallGoods[j].GUID, (int)(bookItem.Price.GetRegionPrice() * priceRate));
                            if (limitNum == 0)
                                limitNum = FixedRandom.Range(bookItem.CanBuyNumEachYear.x, bookItem.CanBuyNumEachYear.y);
                            store.ProductStoreDic.Add(bookItem.GUID, limitNum);
                        }
                        else if (YearStallGoods[j] is DessertItem dessertItem)
                        {
                            store.PriceDic.Add(YearStallGoods[j].GUID,
                                (int)(dessertItem.Price.GetRegionPrice() * priceRate));
                            if (limitNum == 0)
                                limitNum = FixedRandom.Range(dessertItem.CanBuyNumEachYear.x,
                                    dessertItem.CanBuyNumEachYear.y);
                            store.ProductStoreDic.Add(dessertItem.GUID, limitNum);
                        }
                        else if (YearStallGoods[j] is SupermarketItem supermarketItem)
                        {
                            store.PriceDic.Add(supermarketItem.GUID,
                                (int)(supermarketItem.Price.GetRegionPrice() * priceRate));
                            if (limitNum == 0)
                                limitNum = FixedRandom.Range(supermarketItem.CanBuyNumEachYear.x,
                                    supermarketItem.CanBuyNumEachYear.y);
                            store.ProductStoreDic.Add(supermarketItem.GUID, limitNum);
                        }
                        else if (YearStallGoods[j] is MedicineItem medicineItem)
                        {
                            store.PriceDic.Add(medicineItem.GUID, (int)(medicineItem.Price.GetRegionPrice() * priceRate));
                            if (limitNum == 0)
                                limitNum = FixedRandom.Range(medicineItem.CanBuyNumEachYear.x,
                                    medicineItem.CanBuyNumEachYear.y);
                            store.ProductStoreDic.Add(medicineItem.GUID, limitNum);
                        }

                        // Added for every item whatever its type, so SellingItemGUID stays the
                        // same length as YearStallGoods.
                        store.SellingItemGUID.Add(YearStallGoods[j].GUID);
                    }

                    // HandleTalent runs before saving, so any change it makes to the store is part
                    // of the saved copy. That copy is restored the next time the time or city
                    // check triggers a rebuild for this city.
                    store.HandleTalent();
                    Life.CurrentLife.TriggerBehavior(YearData +LifePlayer.SelfPlayer.CurrentCityName, store);
                }
            }
        }

        /// <summary>
        /// 展示商品
        /// </summary>
        private void ShowItems()
        {
            // The first SpecialDisCount indices, then the next SpecialUpCount, are shown as
            // special, and the rest as normal. For example, with 1 and 2 over six goods, index 0
            // and indices 1–2 are special and indices 3–5 are normal. Both special ranges pass
            // true, so they look alike here.
            for (var i = 0; i < store.SpecialDisCount; i++)
            {
                ShowOneItem(i, true);
            }

            for (var i = store.SpecialDisCount; i < store.SpecialDisCount + store.SpecialUpCount; i++)
            {
                ShowOneItem(i, true);
            }

            for (var i = store.SpecialDisCount + store.SpecialUpCount; i < store.SellingItemGUID.Count; i++)
            {
                ShowOneItem(i, false);
            }
        }

        private void ShowOneItem(int itemIndex, bool isSpecial)
        {
            // itemIndex is the shared index into YearStallGoods and store.SellingItemGUID.
            var item = YearStallGoods[itemIndex];
            string name = item.Name;
            int price = store.GetItemPrice(item);

            // Only snacks, books and desserts carry tag text. Medicine and supermarket items end
            // with null tags.
            var tags = new List<string>();
            if (item is SnacksItem snacksItem)
                tags = snacksItem.TagContent;
            else if (item is BookItem bookItem) tags = bookItem.TagContent;
            else if (item is DessertItem dessertItem) tags = dessertItem.TagContent;
            else if (item is MedicineItem medicineItem) tags = null;
            else if (item is SupermarketItem supermarketItem) tags = null;
            // The property pattern matches only a non-null list with zero entries, so an empty tag
            // list is passed as null just like the untagged types.
            if (tags is { Count: 0 })
                tags = null;
            var button = LoadItemtButton(item.Icon, name, price, tags: tags, IsSpecialOffer: isSpecial);
            // Clears any earlier listener before adding the purchase handler, so one click opens
            // one dialog.
            button.onClick.RemoveAllListeners();
            button.AddListenerWithAudio(() => { OnBagItem(itemIndex, isSpecial, button); }, false);
            //默认库存0
            if (store.GetItemStoreLeftNum(item) == 0)
            {
                // A sold-out item loses its click handler and gets the disabled sprites. Its price
                // text is wrapped in a grey colour tag, and it gets no transition, so pressing it
                // shows no feedback.
                button.onClick.RemoveAllListeners();
                button.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                button.transform.Find("TagBg0").GetComponent<Image>().sprite =
                    iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                button.transform.Find("TagBg2").GetComponent<Image>().sprite =
                    iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                button.transform.Find("TagBg3").GetComponent<Image>().sprite =
                    iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                // The price label is found under the container name that GetTagBgName returns for
                // null tags.
                string tags2 = GetTagBgName(null);
                button.transform.Find(tags2 + "/Price").GetComponent<TextMeshProUGUI>().text =
                    "<color=#565656>" + button.transform.Find(tags2 + "/Price").GetComponent<TextMeshProUGUI>().text
                    + "</color>";

                button.transform.Find("Icon/tag1").gameObject.SetActive(false);
                button.transform.Find("Icon/tag2").gameObject.SetActive(true);
                button.transition = Selectable.Transition.None;
            }
        }

        private void OnBagItem(int itemIndex, bool isSpecial, Button button)
        {
            LifeItem.Item bag = YearStallGoods[itemIndex];
            string title = isSpecial
                ? string.Format(CoreMain.Loc.GS("[SnackStore.SnackSale]"), bag.Name)
                : bag.Name; //【{0}】特惠:下一道分割
            int singlePrice = store.GetItemPrice(bag);
            TextMeshProUGUI cost = null;
            Button buy = null;
            // num is shared by the count-control callback and the Buy option's lambda, so Buy
            // always uses the count last chosen in the dialog.
            int defaultNum = 1;
            int num = defaultNum; //默认购买数量
            // Stock is read once when the dialog opens; it sets the count control's upper bound
            // and chooses between the buy layout and the sold-out layout.
            int itemStoreLeftNum = store.GetItemStoreLeftNum(bag);
            string unit = descriptionDatabase.ItemUnit[bag.ItemType];
            if (bag.IsSpecialUnit)
                unit = bag.SpecialUnit;
            var dialog = DialogObjectExtensions.AddText(
             DialogObjectExtensions.AddText(
                 DialogObjectExtensions.AddText(
                     DialogObjectExtensions.AddImageReferenceAfterTitle(
                         DialogObjectExtensions.SetTitle(DialogFactory.Dialog(EnumDialogType.Item,
                             EnumDialogStyle.Default, EnumActivitiesType.StoreAnim, EnumAnimType.DeskWriteShow), title),
                         bag.Icon), bag.Desc), string.Format(
                     CoreMain.Loc.GS("[RealEstatePanel.SellPriceFormat]"), singlePrice),
                 "ItemPriceBox",
                 false), string.Format(CoreMain.Loc.GS("[BookStore.StockFormat]") + unit,
                 itemStoreLeftNum));
            if (itemStoreLeftNum > 0)
            {
                // The count ranges from 0 to the remaining stock. Choosing 0 disables Buy through
                // num > 0. The callback writes to cost and buy, which are set from the out
                // parameters after Show.
                dialog.AddItemInfoCountControl(defaultNum, 0, itemStoreLeftNum,
                    count =>
                    {
                        num = (int)count;
                        cost.text = string.Format(
                            CoreMain.Loc.GS("[BookStore.BuyFormat]"), num, unit,
                            CustomHelper.MoneyFormat(num * singlePrice));
                        if (buy != null)
                            buy.interactable = num > 0;
                    }, out CountControl _).AddText(
                        string.Format(CoreMain.Loc.GS("[BookStore.TotalMoneyFormat]"),
                            CustomHelper.MoneyFormat(num * singlePrice)),
                        out TextMeshProUGUI textMeshProUGUI, false).AddOption(
                        ConstantVariable.Constant.LocStr.Buy,
                        EnumEventType.Default,
                        out Button buttonLeft, () =>
                        {
                            // Passes the row's button so BuyItems can grey it out once the stock
                            // is used up.
                            BuyItems(bag, singlePrice, num, button);
                        }, isClose: false).AddOption(
                        ConstantVariable.Constant.LocStr.Cancel, null,
                        EnumEventType.Default);
                dialog.Show(EnumDialogPriorityType.Important_1,
                    dialogFadeTimeColse: false);
                // Captures the total-price text and the Buy button from the out parameters, so
                // later count changes can update them.
                cost = textMeshProUGUI;
                buy = buttonLeft;
                // Sets the initial total for the default count: with num 1 and singlePrice 30, the
                // text shows one unit for MoneyFormat(30).
                cost.text = string.Format(CoreMain.Loc.GS("[BookStore.BuyFormat]"),
                    num, unit, CustomHelper.MoneyFormat(num * singlePrice));
            }
            else
            {
                // With no stock left, the dialog shows only the sold-out text and a Cancel option.
                dialog.AddText(CoreMain.Loc.GS("[BookStore.SoldOut]")).AddOption(
                        ConstantVariable.Constant.LocStr.Cancel, null,
                        EnumEventType.Default)
                    .Show(EnumDialogPriorityType.Important_1, dialogFadeTimeColse: false);
            }
        }

        public void BuyItems(LifeItem.Item bag, int singlePrice, int num, Button btn)
        {
            // Checks money first, then stock, then runs the purchase. For example, with 50 money,
            // price 20 and num 3, the total of 60 exceeds 50, so the can't-pay dialog shows and
            // nothing changes.
            if (LifePlayer.SelfPlayer.Money.Value < singlePrice * num)
            {
                DialogObjectExtensions
                    .AddText(
                        DialogObjectExtensions
                            .SetTitle(DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Default,
                                    EnumActivitiesType.StoreAnim),
                                PanelDialogTitle), //超市
                        string.Format(CoreMain.Loc.GS("[SnackStore.CantPay]"), bag.Name)).Show(
                        EnumDialogPriorityType.Important_1); //钱不够不能购买
                return;
            }

            // Only an empty stock is refused here; the count control has already capped num at the
            // stock read when the dialog opened.
            if (store.ProductStoreDic[bag.GUID] == 0)
            {
                DialogObjectExtensions
                    .AddText(
                        DialogObjectExtensions
                            .SetTitle(DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Default,
                                    EnumActivitiesType.StoreAnim),
                                PanelDialogTitle), //超市
                        CoreMain.Loc.GS("[SnackStore.NoStoreNum]")).Show(
                        EnumDialogPriorityType.Important_1); //余量不足不能购买
                return;
            }

            string unit = descriptionDatabase.ItemUnit[bag.ItemType];
            if (bag.IsSpecialUnit)
                unit = bag.SpecialUnit;
            // Stock, the button state and the saved store are only updated when BuyItem reports
            // success.
            var isSuccess = Life.CurrentLife.BuyItem(bag.Name, bag, singlePrice, num, "");
            if (isSuccess)
            {
                DialogObjectExtensions
                    .AddText(
                        DialogObjectExtensions.SetTitle(
                            DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Default,
                                EnumActivitiesType.StoreAnim), PanelDialogTitle),
                        string.Format(CoreMain.Loc.GS("[BuyItem.BuySuccessFormat]"), num, unit,
                            bag.Name, CustomHelper.MoneyFormat(singlePrice * num))).Show(
                        EnumDialogPriorityType.Important_1);
                // With a stock of 3, buying 2 leaves 1 and the button stays active; buying the
                // last one brings it to 0.
                store.ProductStoreDic[bag.GUID] -= num;
                if (store.ProductStoreDic[bag.GUID] == 0 &&
                    store.GetItemStoreLeftNum(bag) == 0) // 1-即将售罄时
                {
                    // Applies the same sold-out styling that ShowOneItem uses, so the row looks
                    // the same now as it will after the next rebuild.
                    btn.onClick.RemoveAllListeners();
                    btn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                    btn.transform.Find("TagBg0").GetComponent<Image>().sprite =
                        iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                    btn.transform.Find("TagBg2").GetComponent<Image>().sprite =
                        iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                    btn.transform.Find("TagBg3").GetComponent<Image>().sprite =
                        iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                    string tags = GetTagBgName(null);
                    btn.transform.Find(tags + "/Price").GetComponent<TextMeshProUGUI>().text =
                        "<color=#565656>" + btn.transform.Find(tags + "/Price").GetComponent<TextMeshProUGUI>().text
                        + "</color>";
                    btn.transform.Find("Icon/tag1").gameObject.SetActive(false);
                    btn.transform.Find("Icon/tag2").gameObject.SetActive(true);
                    btn.transition = Selectable.Transition.None;
                }

                // Records the updated store through TriggerBehavior under the bare YearData key,
                // then runs the achievement check for the bought item's type.
                Life.CurrentLife.TriggerBehavior(YearData, store);
                App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.TypeNum,
                    EnumMarketFunction.KindOfBuy, bag.ItemType);
            }
        }

        private void LoadMarketSeedItems()
        {
            // Each seed of the year gets its own button priced at CropsPrice. seedData and info
            // are declared inside the loop, so each click lambda captures its own seed.
            var YearsCrops = farmingSeriesDatabase.GetYearsCropsSeed();
            for (var i = 0; i < YearsCrops.Count; i++)
            {
                var seedData = YearsCrops[i];
                // Display data such as the icon and crop name are looked up by both GUID and name.
                var info = farmingSeriesDatabase.GetCropsDataByGuidAndName(seedData.GUID, seedData.Name);
                CustomHelper.AddListenerWithAudio(LoadItemtButton(info.Icon, info.Name + "种子", seedData.CropsPrice), () =>
                {
                    ShowDiaBuySeed(seedData, info);
                });
            }
        }

        private void ShowDiaBuySeed(CropsSeedData data, Crops info)
        {
            var dialogObject = DialogObjectExtensions.AddDiaFarmItem(
                DialogObjectExtensions.AddImageReferenceWithStyle(DialogObjectExtensions.SetTitle(
                    DialogFactory.Dialog(EnumDialogType.Item, EnumDialogStyle.FarmItem, EnumActivitiesType.Farm,
                        EnumAnimType.DeskWriteShow), data.Name + "种子"),
                    info.Icon, EnumDialogStyle.FarmItem), out GameObject ui);
            {
                // Fills the labels of the farm-item view that AddDiaFarmItem returned through its
                // out parameter.
                var lableTrans = ui.transform;
                lableTrans.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = data.Name;
                lableTrans.Find("StateLable1").GetComponent<TextMeshProUGUI>().text =
                    (farmingSeriesDatabase.GetCropsDes(LifeDatabase.EnumCropsDes.Time, info) + "\n" +
                     farmingSeriesDatabase.GetCropsDes(LifeDatabase.EnumCropsDes.SeedAndHarvest, info) + "\n" +
                     farmingSeriesDatabase.GetCropsDes(LifeDatabase.EnumCropsDes.SeedsNotHarvest, info));
                lableTrans.Find("StateLable2").gameObject.SetActive(true);
                lableTrans.Find("StateLable2").GetComponent<TextMeshProUGUI>().text =
                    farmingSeriesDatabase.GetCropsDes(LifeDatabase.EnumCropsDes.Age, info);
                // Storage years are shown as TimeOutSeed + 1: with TimeOutSeed 2 the text reads
                // three years.
                lableTrans.Find("DesLable").GetComponent<TextMeshProUGUI>().text =
                    $"可播种{data.SeedUseCount}亩地" + "\n" + $"可保存年限{data.TimeOutSeed + 1}年";
            }
            dialogObject.AddText($"购买价格:{(data.CropsPrice.MoneyFormat())}元")
                .AddOption(ConstantVariable.Constant.LocStr.Buy, () =>
                {
                    // The event helper decides whether the purchase goes through; the land data is
                    // only updated and the list only rebuilt when it returns true.
                    if (LifeEventHelper.CropsSeedsBuyModifyEvent(LifePlayer.SelfPlayer, data.GUID, data.Name,
                            data.TimeOutSeed, data.SeedUseCount, data.CropsPrice))
                    {
                        farmingSeriesDatabase.SetYearsRentFarmLandData(data);
                        // Rebuilds the whole panel. Because game time and city are unchanged, the
                        // goods step reuses the cached store instead of rolling new goods.
                        LoadAllBtn();
                    }
                }).AddOption(ConstantVariable.Constant.LocStr.Cancel).Show(
                EnumDialogPriorityType.Important_1);
        }

        /// <summary>
        /// The order matters: LoadMarketItems clears the content, LoadYearSupermarketGoods prepares
        /// the store, the seed buttons are appended, and ShowItems appends the goods last.
        /// </summary>
        public void LoadAllBtn()
        {
            LoadMarketItems();
            LoadYearSupermarketGoods();
            LoadMarketSeedItems();
            ShowItems();
        }
    }
}
