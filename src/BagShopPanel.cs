/*
 * Runs a yearly bag shop panel. On open it builds or restores a list of bags plus one strong box
 * for the current game year and city, each with a price and a stock count, and fills the scroll
 * list with one button per item. LoadYearBags either reads both stores back from the current
 * life's trigger-behavior user data under per-city keys, or generates them with the fixed random
 * source and saves them under those same keys. ShowItems and ShowOneItem read YearBags,
 * YearStoreBox and the two stores by index. Clicking a button opens a quantity dialog in
 * OnBagItem, and its Buy option calls BuyItems. BuyItems charges the player, lowers the stock,
 * grays out a sold-out button and saves the store back, so the remaining stock is still there when
 * the panel is reopened.
 */
using CatLib;

using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    using SecondLife.API;
    using SecondLife.Data;

    using SecondLife.Data.AchievementTask;

    using SecondLife.Definition.ConstantVariable;

    using SecondLife.Game.LifeAudio;

    using SecondLife.Game.LifeDatabase;

    using SecondLife.Game.LifeDialog;

    using SecondLife.Game.LifeItem;

    using SecondLife.Game.LifeStore;

    using SecondLife.Game.LifeTask;

    using SecondLife.Helper;

    using SecondLife.UI;

    using System.Collections.Generic;

    using UnityEngine;

    using UnityEngine.UI;

    using WingjoyEventSource.Runtime.API;


    /// <summary>
    /// The general activity form supplies the title label, scroll view, icon atlas and button
    /// loader; this class supplies only the shop content.
    /// </summary>
    [UIPrefabName("GeneralActivityUIForm")]
    public class BagShopPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Key prefix for the saved bag store. The current city name is appended, so each city
        /// keeps its own stock.
        /// </summary>
        private const string YearData = "BagShopPanelYearData";
        /// <summary>
        /// Format for a bag's common capacity, localized once when the panel object is created.
        /// BagInfoDes fills its first slot with the capacity.
        /// </summary>
        private string bagDesN = CoreMain.Loc.GS("[BagDes.CommonCount]");
        /// <summary>
        /// Uses the same per-city key scheme as YearData, but for the strong box store.
        /// </summary>
        private const string YearBoxData = "BagShopPanelBoxYearData";

        /// <summary>
        /// Format for a specialized compartment: the first slot gets the localized category name
        /// and the second gets the specialization capacity.
        /// </summary>
        private string bagDesS = CoreMain.Loc.GS("[BagDes.SpecialCount]");

        /// <summary>
        /// Bags on sale. Their order matters, because indices below store.SpecialCount are shown
        /// and priced as discounted.
        /// </summary>
        private List<BagItem> YearBags;

        /// <summary>
        /// Strong boxes on sale. Generation puts exactly one here, and ShowItems shows only index
        /// 0.
        /// </summary>
        private List<StrongBoxItem> YearStoreBox;

        private string PanelDialogTitle => CoreMain.Loc.GS("[Constant.LocStr.BagStore]");

        /// <summary>
        /// Holds bag prices, stock and sold GUIDs, plus SpecialCount, the number of leading
        /// discounted entries.
        /// </summary>
        private BagStore store;
        private StrongBoxStore strongBoxStore;

        /// <summary>
        /// Game time the cached lists belong to. The value -1 forces a load or generation on the
        /// first open.
        /// </summary>
        private int Time = -1;

        /// <summary>
        /// City the cached lists belong to. It starts as null, which also forces a load on the
        /// first open.
        /// </summary>
        private string City;

        /// <summary>
        /// These service getters call App.Make on every access instead of holding a reference.
        /// </summary>
        private IRepository Repository => App.Make<IRepository>();

        private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();

        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();

        private IMessageBus MessageBus => App.Make<IMessageBus>();


        /// <summary>
        /// Sets up what doesn't depend on the year: the title text and a top padding of 35 on the
        /// scroll content's vertical layout group.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            this.m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[Constant.LocStr.BagStore]");

            this.m_ScrollScrollRect.transform.Find("Viewport/Content").GetComponent<VerticalLayoutGroup>().padding = new RectOffset() { left = 0, right = 0, top = 35, bottom = 0 };
        }

        /// <summary>
        /// Loading must come before ShowItems, which indexes YearBags, YearStoreBox and both
        /// stores.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            this.LoadYearBags();

            this.ShowItems();
        }

        private void LoadYearBags()
        {
            // Regeneration runs only when the game year or the city differs from the cached one.
            // Reopening the panel in the same year and city keeps the in-memory lists.
            if (Time != Dashboard.GameTime || City != LifePlayer.SelfPlayer.CurrentCityName)
            {
                Time = Dashboard.GameTime;
                City = LifePlayer.SelfPlayer.CurrentCityName;

                // A non-null entry under the city key is cast back to a BagStore and reused. The
                // bag list is then rebuilt from the database bags whose GUIDs that store sells.
                object data = Life.CurrentLife.GetTriggerBehaviorUserData(YearData + LifePlayer.SelfPlayer.CurrentCityName);

                if(data != null)
                {
                    store = (BagStore)data;

                    // FindAll keeps the database order, not the sorted order used during
                    // generation.
                    YearBags = DatabaseSet.GetDatabase<ItemDatabase>().Bags.TypedValues<BagItem>().FindAll(bag => store.SellingItemGUID.Contains(bag.GUID));

                    // The strong box store is read with the same city key; the generation branch
                    // saves it together with the bag store.
                    strongBoxStore = (StrongBoxStore)Life.CurrentLife.GetTriggerBehaviorUserData(YearBoxData + LifePlayer.SelfPlayer.CurrentCityName);
                    YearStoreBox = DatabaseSet.GetDatabase<ItemDatabase>().StrongBoxItems.TypedValues<StrongBoxItem>().FindAll(bag => strongBoxStore.SellingItemGUID.Contains(bag.GUID));

                    // Returning here skips generation, so a restored store keeps the stock left
                    // after earlier purchases.
                    return;
                }

                // Generation branch. One random strong box is sold at its full regional price,
                // with stock drawn from its CanBuyNumEachYear range.
                YearStoreBox = DatabaseSet.GetDatabase<ItemDatabase>().GetRandomStrongBox(1);

                strongBoxStore = new StrongBoxStore(EnumItemType.StrongBox) { StoreItemCount = 1 };

                strongBoxStore.PriceDic.Add(YearStoreBox[0].GUID, (int)(YearStoreBox[0].Price.GetRegionPrice()));
                strongBoxStore.ProductStoreDic.Add(YearStoreBox[0].GUID, FixedRandom.Range(YearStoreBox[0].CanBuyNumEachYear.x, YearStoreBox[0].CanBuyNumEachYear.y));

                strongBoxStore.SellingItemGUID.Add(YearStoreBox[0].GUID);

                // The bag count and each bag's stock come from FixedRandom.Range. The list is
                // sorted with the default comparison and then by CustomHelper.SortExotic, and that
                // final order decides which bags fall in the discounted front.
                YearBags = DatabaseSet.GetDatabase<ItemDatabase>().GetRandomBags(FixedRandom.Range(5, 7));

                YearBags.Sort();

                CustomHelper.SortExotic(YearBags);

                // Number of discounted bags, taken from the front of the sorted list.
                int special = FixedRandom.Range(2, 3);

                store = new BagStore(EnumItemType.Bags) { SpecialCount = special};

                for (int i = 0; i < YearBags.Count; i++)
                {
                    if (i < special)
                    {
                        // The discounted price is 75% of the regional price, truncated by the int
                        // cast: 1000 gives 750, and 999 gives 749 because 749.25 is truncated.
                        store.PriceDic.Add(YearBags[i].GUID, (int)(YearBags[i].Price.GetRegionPrice() * .75f));
                        store.ProductStoreDic.Add(YearBags[i].GUID, FixedRandom.Range(YearBags[i].CanBuyNumEachYear.x, YearBags[i].CanBuyNumEachYear.y));
                    }
                    else
                    {
                        store.PriceDic.Add(YearBags[i].GUID, (int)(YearBags[i].Price.GetRegionPrice()));
                        store.ProductStoreDic.Add(YearBags[i].GUID, FixedRandom.Range(YearBags[i].CanBuyNumEachYear.x, YearBags[i].CanBuyNumEachYear.y));
                    }

                    // SellingItemGUID follows the YearBags order, and ShowItems uses its count as
                    // the loop bound.
                    store.SellingItemGUID.Add(YearBags[i].GUID);
                }

                // HandleTalent runs after every price and stock entry is set and before the store
                // is saved.
                store.HandleTalent();

                // Saving under the per-city keys lets the restore branch find this stock on a
                // later open.
                Life.CurrentLife.TriggerBehavior(YearData + LifePlayer.SelfPlayer.CurrentCityName, store);
                Life.CurrentLife.TriggerBehavior(YearBoxData + LifePlayer.SelfPlayer.CurrentCityName, strongBoxStore);
            }
        }

        /// <summary>
        /// Clears the list, then adds the strong box first, the discounted bags next and the
        /// remaining bags last. For example, with SpecialCount 2 and four bags, indices 0 and 1 get
        /// isSpecial true and indices 2 and 3 get false.
        /// </summary>
        private void ShowItems()
        {
            this.ClearScrollAndCache();

            // Index 0 is the single strong box, and its isSpecial stays false through default.
            ShowOneItem(0, default, true);

            for (int i = 0; i < store.SpecialCount; i++)
            {
                ShowOneItem(i, true);
            }

            for (int i = store.SpecialCount; i < store.SellingItemGUID.Count; i++)
            {
                ShowOneItem(i);
            }
        }

        /// <summary>
        /// Picks the item and its store from the box or bag list according to isBox, shows the name
        /// and store price, and wires the click to OnBagItem with the same index and flags.
        /// </summary>
        private void ShowOneItem(int itemIndex, bool isSpecial = false, bool isBox = false)
        {
            Item item;
            StoreBase storeT;
            if (isBox)
            {
                item = YearStoreBox[itemIndex];
                storeT = strongBoxStore;
            }
            else
            {
                item = YearBags[itemIndex];
                storeT = store;
            }

            string name = item.Name;
            int price = storeT.GetItemPrice(item);

            var button = LoadItemtButton(item.Icon, name, price, null, isSpecial);

            // Removing existing listeners leaves the button with only the one added next.
            button.onClick.RemoveAllListeners();

            button.AddListenerWithAudio(() =>
            {
                OnBagItem(itemIndex, isSpecial, button, isBox);
            });

            // An item with no stock left is drawn as sold out: listeners removed, disabled
            // sprites, price text wrapped in a gray color tag, tag1 hidden, tag2 shown, and no
            // transition. BuyItems applies the same look after a purchase empties the stock.
            if(storeT.GetItemStoreLeftNum(item) == 0)
            {
                button.onClick.RemoveAllListeners();
                button.GetComponent<Image>().sprite = this.iconAtlas.GetSprite("Store_Commodity_Disable");
                button.transform.Find("TagBg0").GetComponent<Image>().sprite = this.iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                button.transform.Find("TagBg2").GetComponent<Image>().sprite = this.iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                button.transform.Find("TagBg3").GetComponent<Image>().sprite = this.iconAtlas.GetSprite("Img_Store_PeculiarityFour2");

                string tag = GetTagBgName(null);

                button.transform.Find(tag + "/Price").GetComponent<TMPro.TextMeshProUGUI>().text =
                    string.Format("<color=#565656>{0}</color>", button.transform.Find(tag + "/Price").GetComponent<TMPro.TextMeshProUGUI>().text);

                button.transform.Find("Icon/tag1").gameObject.SetActive(false);

                button.transform.Find("Icon/tag2").gameObject.SetActive(true);

                button.transition = Selectable.Transition.None;
            }
        }

        /// <summary>
        /// Opens the detail dialog for one item, and discounted bags get the sale title format.
        /// With stock left, it adds a count control bounded by the stock and a Buy option; with
        /// none, it adds only a sold-out line and Cancel.
        /// </summary>
        private void OnBagItem(int itemIndex, bool isSpecial, Button button, bool isBox = false)
        {
            Item bag;
            StoreBase store;
            if (isBox)
            {
                bag = YearStoreBox[itemIndex];
                store = strongBoxStore;
            }
            else
            {
                bag = YearBags[itemIndex];
                store = this.store;
            }
            string name = isSpecial ? string.Format(CoreMain.Loc.GS("[SnackStore.SnackSale]"), bag.Name) : bag.Name;

            int singlePrice = store.GetItemPrice(bag);

            TMPro.TextMeshProUGUI cost = null;

            Button buy = null;

            int num = 1;

            // Stock is read once, when the dialog opens; BuyItems checks the store again before
            // buying.
            int storeNum = store.GetItemStoreLeftNum(bag);

            // The unit word comes from the item type, unless the item has its own special unit.
            string unit = descriptionDatabase.ItemUnit[bag.ItemType];

            if (bag.IsSpecialUnit)
                unit = bag.SpecialUnit;

            var dialog = DialogFactory.Dialog()
                .SetTitle(name)
                .AddImageReferenceAfterTitle(bag.Icon, 280, true)
                .AddText(BagInfoDes(bag))
                .AddText(string.Format(CoreMain.Loc.GS("[RealEstatePanel.SellPriceFormat]"), CustomHelper.MoneyFormat(singlePrice)), "ItemPriceBox")
                .AddText(string.Format(CoreMain.Loc.GS("[BookStore.StockFormat]") + unit, storeNum));

            if (storeNum > 0)
            {
                // The callback writes the chosen count into num, which the Buy closure reads, and
                // updates the cost line: a count of 3 at 750 each shows 2250. Buy is interactable
                // only for counts above zero.
                dialog.AddItemInfoCountControl(1, 0, storeNum, (count) =>
                {
                    num = (int)count;
                    cost.text = string.Format(CoreMain.Loc.GS("[BookStore.BuyFormat]"), num, unit, CustomHelper.MoneyFormat(num * singlePrice));
                    if(buy != null)
                        buy.interactable = num > 0;
                }, out var control).AddText(string.Format(CoreMain.Loc.GS("[BookStore.TotalMoneyFormat]"), CustomHelper.MoneyFormat(num * singlePrice)), out var c, false,
                        TMPro.TextAlignmentOptions.Center, 700).AddOption(Constant.LocStr.Buy, default(EnumEventType), out var b, () =>
                        {
                            BuyItems(bag, singlePrice, num, button, isBox);
                        }).AddOption(Constant.LocStr.Cancel);
                // cost and buy are known only after the chain returns. That is why the callback
                // checks buy, and why the initial cost line for num 1 is set just below.
                cost = c;
                buy = b;

                cost.text = string.Format(CoreMain.Loc.GS("[BookStore.BuyFormat]"), num, unit, CustomHelper.MoneyFormat(num * singlePrice));
            }
            else
            {
                dialog.AddText(CoreMain.Loc.GS("[BookStore.SoldOut]")).AddOption(Constant.LocStr.Cancel);
            }

            dialog.Show(SecondLife.UI.EnumDialogPriorityType.Normal);
        }

        /// <summary>
        /// A bag's text is its description, plus a capacity line when Capacity is above zero and a
        /// compartment line for a specialized type. Any other item returns its plain Desc.
        /// </summary>
        private string BagInfoDes(Item item, bool isBox = false)
        {
            string result = string.Empty;

            if(item is BagItem bag)
            {
                result = bag.Desc;

                if (bag.Capacity > 0)
                {
                    result += "，" + string.Format(this.bagDesN, bag.Capacity);
                }

                if (bag.IsSpecialization)
                {
                    // Only the six listed types add a compartment line; any other value leaves the
                    // text as it is.
                    switch (bag.backpackItemType)
                    {
                        case EnumBackpackItemType.Medicine:
                            result += "，" + string.Format(this.bagDesS, CoreMain.Loc.GS("[BagItem.Medicine]"), bag.SpecializationCapacity);
                            break;
                        case EnumBackpackItemType.Books:
                            result += "，" + string.Format(this.bagDesS, CoreMain.Loc.GS("[BagItem.Book]"), bag.SpecializationCapacity);
                            break;
                        case EnumBackpackItemType.Cloths:
                            result += "，" + string.Format(this.bagDesS, CoreMain.Loc.GS("[BagItem.Cloth]"), bag.SpecializationCapacity);
                            break;
                        case EnumBackpackItemType.Equip:
                            result += "，" + string.Format(this.bagDesS, CoreMain.Loc.GS("[BagItem.Euiqment]"), bag.SpecializationCapacity);
                            break;
                        case EnumBackpackItemType.Food:
                            result += "，" + string.Format(this.bagDesS, CoreMain.Loc.GS("[BagItem.Food]"), bag.SpecializationCapacity);
                            break;
                        case EnumBackpackItemType.Sundry:
                            result += "，" + string.Format(this.bagDesS, CoreMain.Loc.GS("[BagItem.Sundry]"), bag.SpecializationCapacity);
                            break;
                        default:
                            break;
                    }
                }

                return result;
            }

            return item.Desc;
        }

        /// <summary>
        /// Checks run in order. A strong box requires at least one real estate, the total must be
        /// affordable unless it is zero, and the stock for the GUID must be above zero. The
        /// purchase then goes through Life.CurrentLife.BuyItem, and stock, button look and saved
        /// store change only when that returns true.
        /// </summary>
        public void BuyItems(Item bag, int singlePrice, int num, Button btn, bool isBox = false)
        {
            if(LifePlayer.SelfPlayer.RealEstates.Count <= 0 && bag is StrongBoxItem)
            {
                DialogFactory.Dialog().SetTitle(this.PanelDialogTitle)
                    .AddText($"持有房产才可以购买保险箱！")
                    .Show(SecondLife.UI.EnumDialogPriorityType.Normal);
                return;
            }

            // A total of zero skips the money check.
            if(LifePlayer.SelfPlayer.Money.Value < singlePrice * num && singlePrice * num > 0)
            {
                DialogFactory.Dialog().SetTitle(this.PanelDialogTitle).AddText(string.Format(CoreMain.Loc.GS("[SnackStore.CantPay]"), bag.Name))
                    .Show(SecondLife.UI.EnumDialogPriorityType.Normal);
                return;
            }


            if (isBox)
            {
                if (strongBoxStore.ProductStoreDic[bag.GUID] == 0)
                {
                    DialogFactory.Dialog().SetTitle(this.PanelDialogTitle).AddText(CoreMain.Loc.GS("[SnackStore.NoStoreNum]"))
                        .Show(SecondLife.UI.EnumDialogPriorityType.Normal);
                    return;
                }

                string unit = descriptionDatabase.ItemUnit[bag.ItemType];

                if (bag.IsSpecialUnit)
                    unit = bag.SpecialUnit;

                // When BuyItem returns false, the stock and the button stay as they were.
                if (Life.CurrentLife.BuyItem(bag.Name, bag, singlePrice, num))
                {
                    DialogFactory.Dialog().SetTitle(this.PanelDialogTitle).AddText(string.Format(CoreMain.Loc.GS("[BuyItem.BuySuccessFormat]"), num, unit, bag.Name,
                        CustomHelper.MoneyFormat(singlePrice * num)))
                        .Show(SecondLife.UI.EnumDialogPriorityType.Normal);

                    // Stock drops by the bought count. For example, with stock 2, buying 2 leaves
                    // 0, and the button switches to the sold-out look below.
                    strongBoxStore.ProductStoreDic[bag.GUID] -= num;

                    if (strongBoxStore.ProductStoreDic[bag.GUID] == 0 && strongBoxStore.GetItemStoreLeftNum(bag) == 0)
                    {
                        btn.onClick.RemoveAllListeners();
                        btn.GetComponent<Image>().sprite = this.iconAtlas.GetSprite("Store_Commodity_Disable");
                        btn.transform.Find("TagBg0").GetComponent<Image>().sprite = this.iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                        btn.transform.Find("TagBg2").GetComponent<Image>().sprite = this.iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                        btn.transform.Find("TagBg3").GetComponent<Image>().sprite = this.iconAtlas.GetSprite("Img_Store_PeculiarityFour2");

                        string tag = GetTagBgName(null);

                        btn.transform.Find(tag + "/Price").GetComponent<TMPro.TextMeshProUGUI>().text =
                            string.Format("<color=#565656>{0}</color>", btn.transform.Find(tag + "/Price").GetComponent<TMPro.TextMeshProUGUI>().text);

                        btn.transform.Find("Icon/tag1").gameObject.SetActive(false);

                        btn.transform.Find("Icon/tag2").gameObject.SetActive(true);

                        btn.transition = Selectable.Transition.None;
                    }

                    // Saving after the decrement keeps the lower stock for this city's next
                    // restore.
                    Life.CurrentLife.TriggerBehavior(YearBoxData + LifePlayer.SelfPlayer.CurrentCityName, strongBoxStore);

                    // The purchase counts toward store-market achievement tasks for the item's
                    // type.
                    App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.MarketEvent, EnumMarketFunction.Store, bag.ItemType);

                }
                return;
            }

            // The bag branch mirrors the box branch, using the bag store and the YearData key.
            if (store.ProductStoreDic[bag.GUID] == 0)
            {
                DialogFactory.Dialog().SetTitle(this.PanelDialogTitle).AddText(CoreMain.Loc.GS("[SnackStore.NoStoreNum]"))
                    .Show(SecondLife.UI.EnumDialogPriorityType.Normal);
                return;
            }

            string bagUnit = descriptionDatabase.ItemUnit[bag.ItemType];

            if (bag.IsSpecialUnit)
                bagUnit = bag.SpecialUnit;

            if (Life.CurrentLife.BuyItem(bag.Name, bag, singlePrice, num))
            {
                DialogFactory.Dialog().SetTitle(this.PanelDialogTitle).AddText(string.Format(CoreMain.Loc.GS("[BuyItem.BuySuccessFormat]"), num, bagUnit, bag.Name,
                    CustomHelper.MoneyFormat(singlePrice * num)))
                    .Show(SecondLife.UI.EnumDialogPriorityType.Normal);

                store.ProductStoreDic[bag.GUID] -= num;

                if (store.ProductStoreDic[bag.GUID] == 0 && store.GetItemStoreLeftNum(bag) == 0)
                {
                    btn.onClick.RemoveAllListeners();
                    btn.GetComponent<Image>().sprite = this.iconAtlas.GetSprite("Store_Commodity_Disable");
                    btn.transform.Find("TagBg0").GetComponent<Image>().sprite = this.iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                    btn.transform.Find("TagBg2").GetComponent<Image>().sprite = this.iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                    btn.transform.Find("TagBg3").GetComponent<Image>().sprite = this.iconAtlas.GetSprite("Img_Store_PeculiarityFour2");

                    string tag = GetTagBgName(null);

                    btn.transform.Find(tag + "/Price").GetComponent<TMPro.TextMeshProUGUI>().text =
                        string.Format("<color=#565656>{0}</color>", btn.transform.Find(tag + "/Price").GetComponent<TMPro.TextMeshProUGUI>().text);

                    btn.transform.Find("Icon/tag1").gameObject.SetActive(false);

                    btn.transform.Find("Icon/tag2").gameObject.SetActive(true);

                    btn.transition = Selectable.Transition.None;
                }

                // Saves the bag stock, so reopening in the same year and city shows what remains.
                Life.CurrentLife.TriggerBehavior(YearData + LifePlayer.SelfPlayer.CurrentCityName, store);

                App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.MarketEvent, EnumMarketFunction.Store, bag.ItemType);
            }
        }
    }

}
