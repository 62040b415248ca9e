/*
 * Runs a yearly snack shop for the player's current city inside the shared general activity form.
 * On open, LoadYearSnacks either restores the SnacksStore saved for this city, or builds a new one
 * from a random set of snacks, with the first SpecialCount items discounted, and saves it.
 * ShowItems then draws one button per snack, special entries first, and each button opens
 * OnSnackItem's quantity dialog. BuyItems checks money and stock, makes the purchase, lowers the
 * stock and greys out the button once the item is sold out. YearSnacks and store are shared by all
 * of these and must be loaded before any button is drawn or clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeStickers;
using SecondLife.Game.LifeStore;
using SecondLife.Game.LifeTask;
using SecondLife.Helper;
using SecondLife.UI;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using Image = UnityEngine.UI.Image;
using DG.Tweening;
using TMPro;
using Random = UnityEngine.Random;
using Sprite = UnityEngine.Sprite;
using static Wingjoy.Framework.Runtime.CoreMain;

namespace HotFixUIForm
{
    /// <summary>
    /// Binds to the shared general activity prefab; this class only fills in the snack store
    /// content.
    /// </summary>
    [UIPrefabName("GeneralActivityUIForm")]
    public class SnackStorePanel : GeneralActivityUIForm
    {
        private string PanelDialogTitle => Constant.LocStr.SnackStore;
        /// <summary>
        /// Each of these properties resolves its service from the App container on every access;
        /// none of them is cached.
        /// </summary>
        private IRepository Repository => App.Make<IRepository>();
        private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();
        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();
        private IMessageBus MessageBus => App.Make<IMessageBus>();
        
        
        /// <summary>
        /// The city name is appended to this prefix, so each city keeps its own saved store.
        /// </summary>
        private static string YearData = "SnackStorePanelYearData";
        /// <summary>
        /// Starts at -1 so the first open always loads. After that, data is rebuilt only when the
        /// dashboard game time or the city has changed.
        /// </summary>
        private int Time = -1; //内部时间，保证1年只初始化一次
        /// <summary>
        /// Compared together with Time to decide whether the lists must be rebuilt.
        /// </summary>
        private string City;
        private string ItemUnit;

        /// <summary>
        /// Snacks offered in the current year, in display order; the indices passed to ShowOneItem,
        /// OnSnackItem and the click closures all index this list.
        /// </summary>
        private List<SnacksItem> YearSnacks;
        /// <summary>
        /// Holds the prices, the stock, the special count and the GUIDs on sale, and is the object
        /// that gets saved per city.
        /// </summary>
        private SnacksStore store;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = Constant.LocStr.SnackStore;
            // The RectOffset arguments are left, right, top and bottom, so this adds only a
            // 35-unit top padding to the list content.
            m_ScrollScrollRect.transform.Find("Viewport/Content").GetComponent<VerticalLayoutGroup>().padding = new RectOffset(0, 0, 35, 0);

        }

    
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Must run before ShowItems, which reads store and YearSnacks.
            LoadYearSnacks();
            ShowItems();
        }

        private void LoadYearSnacks()
        {
            // If neither year nor city has changed, the in-memory lists are kept, so stock already
            // lowered by BuyItems stays lowered on reopen.
            if (Time != Dashboard.GameTime || City != LifePlayer.SelfPlayer.CurrentCityName)
            {
                Time = Dashboard.GameTime;
                City = LifePlayer.SelfPlayer.CurrentCityName;

                // A null result means no store has been saved for this city yet, so a fresh one is
                // generated.
                object storeObj = Life.CurrentLife.GetTriggerBehaviorUserData( YearData + LifePlayer.SelfPlayer.CurrentCityName);
                if (storeObj != null)
                {
                    store = (SnacksStore)storeObj;
                    // Filters the database by the saved GUIDs; the resulting order follows the
                    // database, not SellingItemGUID.
                    YearSnacks = DatabaseSet.GetDatabase<ItemDatabase>().Snacks.TypedValues<SnacksItem>().FindAll(
                        snack => store.SellingItemGUID.Contains(snack.GUID));
                }
                else
                {
                    // Picks a random subset whose size comes from FixedRandom.Range(5,7).
                    YearSnacks = DatabaseSet.GetDatabase<ItemDatabase>().Snacks.TypedValues<SnacksItem>()
                        .GetRandomSpecificNumElement(FixedRandom.Range(5,7)).ToList() ;
                    YearSnacks.Sort();//加载确保顺序一致，否则随机数的范围不一定
                    
                    // The first `special` entries of the sorted list are the discounted ones.
                    int special = FixedRandom.Range(2,3);
                   
                    store = new SnacksStore( EnumItemType.Snacks)
                    {
                        SpecialCount = special
                    };
                    for (var i = 0; i < YearSnacks.Count; ++i)
                    {
                        
                        if (i < special)
                        {
                            // A special price is 75% of the region price, truncated by the int
                            // cast; for example, 99 becomes 74.25 and then 74.
                            store.PriceDic.Add(YearSnacks[i].GUID, (int)((YearSnacks[i].Price.GetRegionPrice() * 0.75)));
                            // Stock is drawn from the item's CanBuyNumEachYear range, with x as
                            // the lower bound and y as the upper; both branches draw it the same
                            // way.
                            store.ProductStoreDic.Add(YearSnacks[i].GUID, FixedRandom.Range(YearSnacks[i].CanBuyNumEachYear.x, YearSnacks[i].CanBuyNumEachYear.y));
                        }
                        else
                        {
                            store.PriceDic.Add(YearSnacks[i].GUID, (int)YearSnacks[i].Price.GetRegionPrice());
                            store.ProductStoreDic.Add(YearSnacks[i].GUID, FixedRandom.Range(YearSnacks[i].CanBuyNumEachYear.x, YearSnacks[i].CanBuyNumEachYear.y));
                        }

                        // Adds GUIDs in YearSnacks order, so the store's list lines up index by
                        // index with the freshly built list.
                        store.SellingItemGUID.Add(YearSnacks[i].GUID);
                        store.ProductTimeDic.Add(YearSnacks[i].GUID, FixedRandom.Range(0,1));

                    }
                    // Called only after the loop has filled every dictionary for all chosen
                    // snacks.
                    store.HandleTalent();
                    // Saves the store under the per-city key, so later opens in this city take the
                    // restore branch.
                    Life.CurrentLife.TriggerBehavior( YearData+LifePlayer.SelfPlayer.CurrentCityName, store);
                }
            }
        }
    

        private void ShowItems()
        {
            // Drops the previous buttons before redrawing, so reopening does not duplicate
            // entries.
            ClearScrollAndCache();
            // Indices 0 to SpecialCount-1 are drawn as specials; the rest are drawn as regular
            // items.
            for (int i = 0; i < store.SpecialCount; ++i)
            {
                ShowOneItem(i, true);
            }
            
            // The loop bound comes from the store's GUID count, while ShowOneItem indexes
            // YearSnacks.
            for (int i = store.SpecialCount; i < store.SellingItemGUID.Count; ++i)
            {
                ShowOneItem(i, false);
            }
        }

       

        /// <summary>
        /// 显示商品
        /// </summary>
        /// <param name="itemIndex"></param>
        /// <param name="isSpecial"></param>
        private void ShowOneItem(int itemIndex, bool isSpecial)
        {
            var item = YearSnacks[itemIndex];
            string itemName = item.Name; //零食的名字中不需要数量信息
            // Reads the price from the store, so specials show their discounted price.
            int price = store.GetItemPrice(item);

            Button itemItemtButton = LoadItemtButton(item.Icon, itemName, price , null, isSpecial, item.TagContent);
            // Clears any existing listeners so a click runs only this handler.
            itemItemtButton.onClick.RemoveAllListeners();
            itemItemtButton.AddListenerWithAudio(() => OnSnackItem(itemIndex, isSpecial, itemItemtButton));
            
            // A sold-out item loses its click handler, switches to the disabled sprites, shows the
            // second tag icon and keeps no transition effect.
            if (store.GetItemStoreLeftNum(item) == 0 ) //卖完了
            {
                itemItemtButton.onClick.RemoveAllListeners();
                itemItemtButton.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                itemItemtButton.transform.Find("Icon/tag1").gameObject.SetActive(false);
                itemItemtButton.transform.Find("Icon/tag2").gameObject.SetActive(true);
                itemItemtButton.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                itemItemtButton.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                itemItemtButton.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");

                // Picks the tag background that holds this item's price label, based on its tag
                // content.
                string tagBg = GetTagBgName(item.TagContent);
                // Wraps the current price text in a grey rich-text colour tag and keeps its
                // original content.
                itemItemtButton.transform.Find(tagBg +"/Price").GetComponent<TextMeshProUGUI>().text  = "<color=#565656>" +  itemItemtButton.transform.Find(tagBg +"/Price").GetComponent<TextMeshProUGUI>().text + "</color>";
                itemItemtButton.transition  = Selectable.Transition.None;
            }
        }

        private void OnSnackItem(int itemIndex, bool isSpecial, Button button)
        {
            var snack = YearSnacks[itemIndex];
            // Special items get a sale-formatted title; regular items show their plain name.
            string sale = isSpecial ? string.Format(Loc.GS("[SnackStore.SnackSale]"), snack.Name) : snack.Name;
            int singlePrice = store.GetItemPrice(snack);
            // Both start as null because the dialog creates these controls only during the chain
            // below; the count callback checks buy before using it.
            TextMeshProUGUI cost = null;
            Button buy = null;
            int baseNum = 1;
            // Captured by both the count callback and the buy option, so the purchase uses
            // whatever count is current at the moment of the click.
            int num = baseNum;

            int storeNum = store.GetItemStoreLeftNum(snack);
            // The default unit for the item type is replaced by the snack's own unit when it has
            // one.
            string unit = descriptionDatabase.ItemUnit[snack.ItemType];
            if (snack.IsSpecialUnit)
            {
                unit = snack.SpecialUnit;
            }

            var dialog = DialogFactory.Dialog()
                    .SetTitle(sale)
                    .AddImageReferenceAfterTitle(snack.Icon, 280)
                    .AddText(snack.Desc)
                    .AddText(string.Format(Loc.GS("[RealEstatePanel.SellPriceFormat]"), CustomHelper.MoneyFormat(singlePrice)), "ItemPriceBox")
                    .AddText(string.Format(Loc.GS("[BookStore.StockFormat]") + unit, storeNum))
                ;

            // Only snacks with stock left get a count control and a Buy option; otherwise the
            // dialog reports them sold out.
            if (storeNum > 0)
            {
                // The count starts at 1 and ranges from 0 to the stock left; at 0 the Buy button
                // becomes non-interactable.
                dialog.AddItemInfoCountControl(itemInfoCount:baseNum, minCount:0, maxCount:storeNum, onValueChange: count => { 
                        num = (int) count;
                        // For example, a count of 3 at a unit price of 20 shows a total of
                        // MoneyFormat(60).
                        cost.text = string.Format(Loc.GS("[BookStore.BuyFormat]"), num, Loc.GS("[SnackStore.SnackFormat]"), CustomHelper.MoneyFormat(num * singlePrice));
                        if (buy != null)
                        {
                            buy.interactable = num > 0 ;
                        }

                    }, out _)
                    .AddText(string.Format(Loc.GS("[BookStore.TotalMoneyFormat]"), CustomHelper.MoneyFormat(num * singlePrice)), out TextMeshProUGUI costText ,alignment: TextAlignmentOptions.Center, outlineWidth: 700f)
                    .AddOption(Constant.LocStr.Buy, EnumEventType.None, out Button buyButton, () =>
                    {
                        // Passes the list button along so BuyItems can grey it out when the item
                        // sells out.
                        BuyItems(snack, singlePrice, num, button);
                    })
                    .AddOption(Constant.LocStr.Cancel)
                    .Show();
                // These are assigned after Show, and the label is then set once so it matches what
                // the callback would show for the starting count.
                cost = costText;
                buy = buyButton;
                cost.text =   string.Format(Loc.GS("[BookStore.BuyFormat]"), num, Loc.GS("[SnackStore.SnackFormat]"), CustomHelper.MoneyFormat(num * singlePrice));
            }
            else
            {
                dialog.AddText(Loc.GS("[BookStore.SoldOut]"))
                    .AddOption(Constant.LocStr.Cancel)
                    .Show();
            }
        }

        public void BuyItems(SecondLife.Game.LifeItem.Item snack, int singlePrice, int num, Button btn)
        {

            // Fails only when the total is positive and greater than the player's money; for
            // example, money 50 against 3 × 20 = 60 is rejected.
            if (LifePlayer.SelfPlayer.Money.Value < singlePrice * num && singlePrice * num > 0)
            {
                DialogFactory.Dialog(EnumDialogType.WhiteBG, activitiesType: EnumActivitiesType.OnlyBg)
                    .SetTitle(PanelDialogTitle)
                    .AddText(string.Format(Loc.GS("[SnackStore.CantPay]"),snack.Name))
                    .Show();
                return;
            }


            // Checks the stock held in the raw dictionary; the indexer needs the snack's GUID to
            // be present in the store.
            if (store.ProductStoreDic[snack.GUID] == 0)
            {
                DialogFactory.Dialog(EnumDialogType.WhiteBG, activitiesType: EnumActivitiesType.OnlyBg)
                    .SetTitle(PanelDialogTitle)
                    .AddText(Loc.GS("[SnackStore.NoStoreNum]"))
                    .Show();
                return;
            }


            string unit = descriptionDatabase.ItemUnit[snack.ItemType] ;
            if (snack.IsSpecialUnit)
            {
                unit = snack.SpecialUnit;
            }
            
                    // If the purchase fails, nothing further happens: no message, no stock change
                    // and no record.
                    bool success = Life.CurrentLife.BuyItem(snack.Name, snack, singlePrice, num);

                    if (success)
                    {
                        // The same message is also used for the history record below.
                        string str = string.Format(Loc.GS("[BuyItem.BuySuccessFormat]"), num, unit, snack.Name,
                            CustomHelper.MoneyFormat((singlePrice * num)));
                        DialogFactory.Dialog(EnumDialogType.WhiteBG, activitiesType: EnumActivitiesType.OnlyBg)
                            .SetTitle(PanelDialogTitle)
                            .AddText(str)
                            .Show();

                        // The count is bounded by the dialog's maximum, which was the stock left
                        // when the dialog opened.
                        store.ProductStoreDic[snack.GUID] -= num;

                        // Once the item is sold out, the button gets the same disabled styling
                        // that ShowOneItem applies.
                        if (store.ProductStoreDic[snack.GUID] == 0 &&
                            store.GetItemStoreLeftNum(snack) == 0) //卖完了
                        {
                            btn.onClick.RemoveAllListeners();
                            btn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                            btn.transform.Find("Icon/tag1").gameObject.SetActive(false);
                            btn.transform.Find("Icon/tag2").gameObject.SetActive(true);
                            btn.transform.Find("TagBg0").GetComponent<Image>().sprite =
                                iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                            btn.transform.Find("TagBg2").GetComponent<Image>().sprite =
                                iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                            btn.transform.Find("TagBg3").GetComponent<Image>().sprite =
                                iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                            
                            // The `as` cast yields null if the item is not a SnacksItem.
                            string tagBg = GetTagBgName((snack as SnacksItem).TagContent );
                            btn.transform.Find(tagBg + "/Price").GetComponent<TextMeshProUGUI>().text =
                                "<color=#565656>" + btn.transform.Find(tagBg + "/Price").GetComponent<TextMeshProUGUI>()
                                    .text + "</color>";
                            btn.transition = Selectable.Transition.None;
                        }
                        
                        Life.CurrentLife.TriggerBehavior( YearData , store);
                        
                        // Reports the purchase to the achievement centre as a snack-market buy of
                        // this item type.
                        App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.BuyItemsInFunctionList, EnumMarketFunction.Snack, snack.ItemType);
                        // Records the purchase in the life history, tagged as a trade.
                        Life.CurrentLife.HistoryRecordAdd(str, stickersUse: EnumStickersUse.Trade);
                    }
        }



    }
}
