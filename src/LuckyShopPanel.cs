/*
 * Runs the lucky-item shop: for each game time and city it picks a set of lucky items, prices
 * them, sets their stock, saves that store state through Life.CurrentLife and lists the items as
 * buttons. The first SpecialCount items are discounted specials with one unit each. Clicking an
 * item opens a dialog with a count picker. Buying checks money and stock, calls
 * Life.CurrentLife.BuyItem, lowers stock, greys the button when nothing is left, saves the store
 * state and reports to the achievement task center. LoadYearLuckys must run before ShowItems,
 * because it fills YearLuckys and StoreData.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeStore;
using SecondLife.Game.LifeTask;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WingjoyEventSource.Runtime.API;
using CatLib;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using UnityEngine.Events;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Data.AchievementTask;
using SecondLife.Helper;
using SecondLife.Data;
using System.Linq;
using Wingjoy.Framework.Runtime.HotFix;
namespace HotFixUIForm
{
    /// <summary>
    /// 基础表单面板
    /// </summary>
    [UIPrefabName("GeneralActivityUIForm")]
    public class LuckyShopPanel : GeneralActivityUIForm
    {
        private string PanelDialogTitle => CoreMain.Loc.GS("[Lucky.Title]");

        /// <summary>
        /// Prefix of the key the store state is saved under. LoadYearLuckys appends the current
        /// city name so each city keeps its own selection.
        /// </summary>
        private static string YearData = "LuckyShopPanelYearData";
        List<LuckyItem> YearLuckys;
        /// <summary>
        /// -1 means no year loaded yet, so the first open always runs the load; after that the
        /// selection is rebuilt only when the game time or the city changes.
        /// </summary>
        int Time = -1;
        string City;
        LuckyStore StoreData;
        /// <summary>
        /// These services are resolved through App.Make on every access rather than stored.
        /// </summary>
        IRepository Repository => App.Make<IRepository>();
        ILifeDashboard Dashboard => App.Make<ILifeDashboard>();
        IFixedRandom FixedRandom => App.Make<IFixedRandom>();
        IMessageBus MessageBus => App.Make<IMessageBus>();
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = PanelDialogTitle;
            VerticalLayoutGroup verticalLayoutGroup = m_ScrollScrollRect.transform.Find("Viewport/Content").GetComponent<VerticalLayoutGroup>();
            // Adds 35 units of top padding above the first item in the scroll content.
            verticalLayoutGroup.padding = new RectOffset(0, 0, 35, 0);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            LoadYearLuckys();
            ShowItems();
        }
        void LoadYearLuckys()
        {
            // Reopening the panel within the same game time and city reuses the cached list and
            // store state without touching the saved data.
            if (Time != Dashboard.GameTime || City != LifePlayer.SelfPlayer.CurrentCityName)
            {
                // Recording time and city here means the next open with the same time and city
                // skips this whole block.
                Time = Dashboard.GameTime;
                City = LifePlayer.SelfPlayer.CurrentCityName;
                // A store saved earlier for this city is restored instead of rolling a new one, so
                // its prices and remaining stock carry over.
                object monUData = Life.CurrentLife.GetTriggerBehaviorUserData(YearData + LifePlayer.SelfPlayer.CurrentCityName);
                if (monUData != null)
                {
                    StoreData = (LuckyStore)monUData;
                    // Rebuilds YearLuckys as the database items whose GUID is in the saved selling
                    // list. Their order follows the database's Luckys collection.
                    YearLuckys = DatabaseSet.GetDatabase<ItemDatabase>().Luckys.TypedValues<LuckyItem>().FindAll((LuckyItem bag) => StoreData.SellingItemGUID.Contains(bag.GUID));
                    return;
                }
                // With no saved store, draws a random number of lucky items, the count coming from
                // FixedRandom.Range(5, 8). The items are then ordered by Sort followed by
                // CustomHelper.SortExotic.
                YearLuckys = DatabaseSet.GetDatabase<ItemDatabase>().GetRandomLuckys(FixedRandom.Range(5, 8));
                YearLuckys.Sort();
                CustomHelper.SortExotic(YearLuckys);

                // Items at indexes below SpecialCount become specials, so the sort above decides
                // which items get the discount.
                int SpecialCount = FixedRandom.Range(1, 2);
                StoreData = new LuckyStore(EnumItemType.Lucky);
                StoreData.SpecialCount = SpecialCount;
                for (int index = 0; index < YearLuckys.Count; index++)
                {
                    if (index < SpecialCount)
                    {
                        // Specials sell at 75% of the regional price truncated to an int, with a
                        // stock of one. For example, a regional price of 999 gives (int)749.25 =
                        // 749.
                        StoreData.PriceDic.Add(YearLuckys[index].GUID, (int)(YearLuckys[index].Price.GetRegionPrice() * 0.75));
                        StoreData.ProductStoreDic.Add(YearLuckys[index].GUID, 1);
                    }
                    else
                    {
                        StoreData.PriceDic.Add(YearLuckys[index].GUID, (int)YearLuckys[index].Price.GetRegionPrice());
                        // Regular items keep the full regional price and get a stock drawn from
                        // the item's CanBuyNumEachYear range, with x as the lower bound and y as
                        // the upper bound.
                        StoreData.ProductStoreDic.Add(YearLuckys[index].GUID, FixedRandom.Range(YearLuckys[index].CanBuyNumEachYear.x, YearLuckys[index].CanBuyNumEachYear.y));
                    }
                    // SellingItemGUID is filled in the same order as YearLuckys, and ShowItems
                    // walks its indexes in that order.
                    StoreData.SellingItemGUID.Add(YearLuckys[index].GUID);
                }
                StoreData.HandleTalent();
                // Saves the new store under the city-specific key so the next load for this city
                // finds it.
                Life.CurrentLife.TriggerBehavior(YearData + LifePlayer.SelfPlayer.CurrentCityName, StoreData);
            }
        }

		void ShowItems()
		{
			// Clears the scroll list first, so each open rebuilds the buttons from scratch.
			ClearScrollAndCache();
			// Specials are shown first with the sale label, then the remaining indexes up to the
			// selling count as regular items.
			for (int i = 0; i < StoreData.SpecialCount; i++)
			{
				ShowOneItem(i, true);
			}
			for (int i = StoreData.SpecialCount; i < StoreData.SellingItemGUID.Count; i++)
			{
				ShowOneItem(i, false);
			}
		}

        void ShowOneItem(int itemIndex, bool isSpecial)
        {
            LuckyItem itemChoice = YearLuckys[itemIndex];
            string name = isSpecial ? string.Format(CoreMain.Loc.GS("[SnackStore.SnackSale]"), itemChoice.Name) : itemChoice.Name;
            // The price comes from StoreData rather than the item, so a special shows its
            // discounted price.
            int price = StoreData.GetItemPrice(itemChoice);
            Button itemBtn = LoadItemtButton(itemChoice.Icon, name, price, null, isSpecial, null);
            // Drops any listener already on the button before adding the purchase handler, so a
            // click runs only OnLuckyItem.
            itemBtn.onClick.RemoveAllListeners();
            itemBtn.AddListenerWithAudio(() =>
            {
                OnLuckyItem(itemIndex, isSpecial, itemBtn);
            });

            // A sold-out item keeps its slot but loses its click handler and switches to the
            // disabled sprites, a grey price and the second icon tag. BuyItems applies the same
            // styling when stock runs out during a purchase.
            if(StoreData.GetItemStoreLeftNum(itemChoice) == 0)
            {
                itemBtn.onClick.RemoveAllListeners();
                itemBtn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                itemBtn.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                itemBtn.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                itemBtn.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                string onlineTag = GetTagBgName(null);
                itemBtn.transform.Find(onlineTag + "/Price").GetComponent<TextMeshProUGUI>().text
                    = "<color=#565656>" + itemBtn.transform.Find(onlineTag + "/Price").GetComponent<TextMeshProUGUI>().text + "</color>";
                itemBtn.transform.Find("Icon/tag1").gameObject.SetActive(false);
                itemBtn.transform.Find("Icon/tag2").gameObject.SetActive(true);
                itemBtn.transition = Selectable.Transition.None;

            }
        }
        void OnLuckyItem(int itemIndex, bool isSpecial, Button button)
        {
            LuckyItem bag = YearLuckys[itemIndex];
            string title = isSpecial ? string.Format(CoreMain.Loc.GS("[SnackStore.SnackSale]"), bag.Name) : bag.Name;
            int singlePrice = StoreData.GetItemPrice(bag);
            TextMeshProUGUI cost = null;
            Button buy = null;
            int defaultNum = 1;
            int storeNum;
            int buyNum = defaultNum;
            // Remaining stock caps the count picker. With none left, the dialog shows a sold-out
            // line and only a cancel option.
            storeNum = StoreData.GetItemStoreLeftNum(bag);
            string unit = descriptionDatabase.ItemUnit[bag.ItemType];
            if (bag.IsSpecialUnit)
            {
                unit = bag.SpecialUnit;
            }
            DialogObject dialog = DialogFactory.Dialog(SecondLife.API.EnumDialogType.Picture)
                .SetTitle(title).AddImageReferenceAfterTitle(bag.Icon, 280)
                .AddText(bag.Desc)
                .AddText(string.Format(CoreMain.Loc.GS("[RealEstatePanel.SellPriceFormat]"), CustomHelper.MoneyFormat(singlePrice)), "ItemPriceBox")
                .AddText(string.Format(CoreMain.Loc.GS("[BookStore.StockFormat]") + unit, storeNum));
            if (storeNum > 0)
            {
                // The picker starts at 1 and ranges from 0 to the remaining stock. Each change
                // rewrites the cost line and disables the buy option at 0. The callback reads cost
                // and buy, which are filled by out parameters later in the same chain.
                dialog.AddItemInfoCountControl(defaultNum, 0, storeNum, (count) =>
                    {
                        buyNum = (int)count;
                        cost.text = string.Format(CoreMain.Loc.GS("[BookStore.BuyFormat]"), buyNum, unit, CustomHelper.MoneyFormat(buyNum * singlePrice));
                        if (buy != null)
                        {
                            buy.interactable = buyNum > 0;
                        }
                    }, out _)
                    .AddText(string.Format(CoreMain.Loc.GS("[BookStore.TotalMoneyFormat]"), CustomHelper.MoneyFormat(buyNum * singlePrice)), out cost)
                    .AddOption(Constant.LocStr.Buy, EnumEventType.Nothing, out buy, () =>
                    {
                        // buyNum is a captured local, so the purchase uses the count last set by
                        // the picker. With a price of 200 and a count of 3, BuyItems receives 200
                        // and 3 and charges 600.
                        BuyItems(bag, singlePrice, buyNum, button);
                    }, true, true)
                    .AddOption(Constant.LocStr.Cancel)
                    .Show(EnumDialogPriorityType.High, sfxAudio: EnumSfxAudio.Click);
                // Replaces the total-money text added above with the BuyFormat line, so the
                // initial text matches what the picker callback writes.
                cost.text = string.Format(CoreMain.Loc.GS("[BookStore.BuyFormat]"), buyNum, unit, CustomHelper.MoneyFormat(buyNum * singlePrice));
            }
            else
            {
                dialog.AddText(CoreMain.Loc.GS("[BookStore.SoldOut]"))
                .AddOption(Constant.LocStr.Cancel)
                .Show(EnumDialogPriorityType.High, sfxAudio: EnumSfxAudio.Click);
            }
        }
        public void BuyItems(Item bag, int singlePrice, int num, Button btn)
        {
            // The money check applies only when the total is above zero, so a zero-priced purchase
            // skips it even with no money.
            if (LifePlayer.SelfPlayer.Money.Value < singlePrice * num && singlePrice * num > 0)
            {
                //金钱不足
                DialogFactory.Dialog(SecondLife.API.EnumDialogType.Warning)
                .SetTitle(PanelDialogTitle).AddText(string.Format(CoreMain.Loc.GS("[SnackStore.CantPay]"), bag.Name))
                .Show(EnumDialogPriorityType.High, sfxAudio: EnumSfxAudio.Click);
                return;
            }
            // Stock is read directly from ProductStoreDic here, while the dialog used
            // GetItemStoreLeftNum.
            if (StoreData.ProductStoreDic[bag.GUID] == 0)
            {
                //已卖完
                DialogFactory.Dialog(SecondLife.API.EnumDialogType.Warning)
                .SetTitle(PanelDialogTitle).AddText(CoreMain.Loc.GS("[SnackStore.NoStoreNum]"))
                .Show(EnumDialogPriorityType.High, sfxAudio: EnumSfxAudio.Click);
                return;
            }
            string unit = descriptionDatabase.ItemUnit[bag.ItemType];
            if (bag.IsSpecialUnit)
            {
                unit = bag.SpecialUnit;
            }
            // Stock is reduced and the button updated only when BuyItem reports success. A failed
            // purchase leaves StoreData unchanged.
            if (Life.CurrentLife.BuyItem(bag.Name, bag, singlePrice, num))
            {
                DialogFactory.Dialog(SecondLife.API.EnumDialogType.Warning)
                .SetTitle(PanelDialogTitle).AddText(string.Format(CoreMain.Loc.GS("[BuyItem.BuySuccessFormat]"), num, unit, bag.Name, CustomHelper.MoneyFormat(singlePrice * num)))
                .Show(EnumDialogPriorityType.High, sfxAudio: EnumSfxAudio.Click);
                StoreData.ProductStoreDic[bag.GUID] -= num;
                // The button is greyed only when both the raw stock entry and GetItemStoreLeftNum
                // reach zero.
                if (StoreData.ProductStoreDic[bag.GUID] == 0 && StoreData.GetItemStoreLeftNum(bag) == 0)
                {
                    btn.onClick.RemoveAllListeners();
                    btn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                    //背景变灰
                    btn.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                    btn.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                    btn.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                    //字体变灰
                    string onlineTag = GetTagBgName(null);
                    btn.transform.Find(onlineTag + "/Price").GetComponent<TextMeshProUGUI>().text
                        = "<color=#565656>" + btn.transform.Find(onlineTag + "/Price").GetComponent<TextMeshProUGUI>().text + "</color>";
                    //折扣还是矿场商品按钮类型tag
                    btn.transform.Find("Icon/tag1").gameObject.SetActive(false);
                    btn.transform.Find("Icon/tag2").gameObject.SetActive(true);
                    btn.transition = Selectable.Transition.None;
                }
                // Saves the updated store state after each successful purchase.
                Life.CurrentLife.TriggerBehavior(YearData, StoreData);

                // Reports the purchase to the achievement task center as a lucky-shop buy of this
                // item type.
                App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.BuyItem, EnumMarketFunction.Fun_Lucky_Shop, bag.ItemType);
            }
        }

    }
}
