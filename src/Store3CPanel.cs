/*
 * Shows a digital-product store for the player's current city inside the generic activity form,
 * keeping the store's state in `storeData`. On each open the list is cleared and the store is
 * fetched or built. A new store lists every product with a price, a yearly stock count and a
 * display name, and is saved as the user data of a year behavior keyed by the city name. A later
 * open with that key already triggered reloads the saved store instead. One button is then built
 * per selling item: sold-out items are greyed and inert, and the rest open a dialog whose Buy
 * option charges the player, updates and re-saves the store, and greys the button once stock
 * reaches zero.
 */
using System;
using CatLib;
using SecondLife.API;
using SecondLife.Data.AchievementTask;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeTask;
using SecondLife.Game.LifeStore;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using ConstantVariable = SecondLife.Definition.ConstantVariable.Constant;
using CustomHelper = SecondLife.Helper.CustomHelper;

namespace HotFixUIForm
{
    /// <summary>
    /// The panel reuses the generic activity prefab and only changes its title, list padding and
    /// content.
    /// </summary>
    [UIPrefabName("GeneralActivityUIForm")]
    public class Store3CPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Set by `Get3CStoreData` on every open; the button closures read it and also change it
        /// through `HandleSellProduct`.
        /// </summary>
        private DigitalStore storeData;
        
        private ItemDatabase itemDatabase;
        
        /// <summary>
        /// Resolved from the container on each read; it supplies both the limited-price factor and
        /// the yearly stock count.
        /// </summary>
        private IFixedRandom fixedRandom => App.Make<IFixedRandom>();

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = ConstantVariable.LocStr.Store3C;
            // Adds 35 units of top padding to the list; if "Viewport/Content" is missing, `Find`
            // returns null and the `GetComponent` call throws.
            m_ScrollScrollRect.transform.Find("Viewport/Content").GetComponent<VerticalLayoutGroup>().padding
                = new RectOffset(0, 0, 35, 0);
            itemDatabase = DatabaseSet.GetDatabase<ItemDatabase>();
        }
        
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The order matters: `storeData` must be assigned before `LoadProductCategories` reads
            // it.
            ClearScrollAndCache();
            Get3CStoreData();
            LoadProductCategories();
        }
        
        /// <summary>
        /// The city name is appended to the behavior key, so each city gets its own store,
        /// generated and saved separately.
        /// </summary>
        private void Get3CStoreData()
        {
            //从当前城市时空，加载3C产品数据
            if (!CurrentLife.IsBehaviorTriggered(ConstantVariable.YearBehavior.Get3CStoreData+ SelfPlayer.CurrentCityName))
            {
                storeData = new DigitalStore(EnumItemType.Digital);
                foreach (var item in itemDatabase.Get3CStoreDigitalProduct())
                {
                    storeData.SellingItemGUID.Add(item.GUID);
                    //限定款产品的价格设置为在基础价格基础上，加价25%-100%，非限定款产品为加价0%
                    float priceFactor = item.TimeStyle == EnumDigitalTimeStyle.Limit
                        ?(float) fixedRandom.Range(1.25, 2)
                        :1f;
                    storeData.PriceDic.Add(item.GUID, (int)math.floor(item.Price.GetRegionPrice() * priceFactor));
                    // The stock is drawn between the x and y bounds of `CanBuyNumEachYear` and
                    // later decides whether an item shows as sold out.
                    storeData.ProductStoreDic.Add(item.GUID,fixedRandom.Range(item.CanBuyNumEachYear.x, item.CanBuyNumEachYear.y));
                    if (item.TimeStyle == EnumDigitalTimeStyle.Limit&&item.DigitalItemType==EnumDigitalItem.Phone)
                    {
                        // Limited phones get "Name Generation Suffix", with the middle part picked
                        // at random from `StartGenerationArea`, so the name is fixed once saved.
                        storeData.ProductNameDic.Add(item.GUID,
                            $"{item.Name} {CustomHelper.RandomInRange(item.StartGenerationArea)} {item.PossibleSuffix}");
                    }
                    else
                    {
                        storeData.ProductNameDic.Add(item.GUID, item.Name);
                    }
                }
                // `HandleTalent` runs after every product has been added and before the save, so
                // the stored store already includes its effect.
                storeData.HandleTalent();
                SaveStoreData();
            }
            else
            {
                // The cast relies on `SaveStoreData` being the writer for this key, which stores a
                // `DigitalStore`.
                storeData =
                    (DigitalStore) CurrentLife.GetTriggerBehaviorUserData(ConstantVariable.YearBehavior
                        .Get3CStoreData + SelfPlayer.CurrentCityName);
            }
        }
        
        private void SaveStoreData()
        {
            // Triggering the key with the store as its user data is what sends later opens down
            // the reload branch; it is called again after each purchase so the saved stock stays
            // current.
            CurrentLife.TriggerBehavior(ConstantVariable.YearBehavior.Get3CStoreData + SelfPlayer.CurrentCityName,
                storeData);
        }

        /// <summary>
        /// 加载商品类别
        /// </summary>
        private void LoadProductCategories()
        {
            // When nothing is for sale, no buttons are created.
            if (storeData.HaveProductsForSale())
            {
                foreach (var item in storeData.GetAllSellingItem<DigitalItem>())
                {
                    var storeItemName = storeData.GetFullName(item);
                    var itemPrice = storeData.GetItemPrice(item);
                    var btn = LoadItemtButton(item.Icon, storeItemName, itemPrice);
                    // When stock is zero, the click listeners are removed and the sprites swapped
                    // for disabled variants. The price is greyed, tag1 is swapped for tag2, and
                    // the transition is turned off so a press shows no feedback.
                    if (storeData.GetItemStoreLeftNum(item) == 0)
                    {;
                        btn.onClick.RemoveAllListeners();
                        btn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                        btn.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                        btn.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                        btn.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                        string tagBgName = GetTagBgName();
                        // Wraps the existing price text in a grey rich-text colour tag; applying
                        // it twice to the same button would nest the tags.
                        btn.transform.Find(tagBgName+"/Price").GetComponent<TextMeshProUGUI>().text = $"<color=#565656>{btn.transform.Find(tagBgName+"/Price").GetComponent<TextMeshProUGUI>().text}</color>";
                        btn.transform.Find("Icon/tag1").gameObject.SetActive(false);
                        btn.transform.Find("Icon/tag2").gameObject.SetActive(true);
                        btn.transition = Selectable.Transition.None;
                    }
                    else
                    {
                        // Existing listeners are cleared first so each button holds exactly one
                        // purchase handler.
                        btn.onClick.RemoveAllListeners();
                        // ReSharper disable once AccessToModifiedClosure
                        btn.AddListenerWithAudio(() =>
                            {
                                // When `CheckStore` is false, the else branch shows an
                                // information-only dialog with an OK option instead of a Buy
                                // option.
                                if (storeData.CheckStore(item))
                                {
                                    // Limited phones get the new-flagship title; every other item
                                    // uses the store title.
                                    DialogFactory.Dialog(EnumDialogType.Game).SetTitle(
                                            item.TimeStyle == EnumDigitalTimeStyle.Limit && item.DigitalItemType == EnumDigitalItem.Phone
                                                ? CoreMain.Loc.GS("[Store3CPanel.NewFlagship]")
                                                : ConstantVariable.LocStr.Store3C
                                            , storeItemName)
                                        .AddImageReferenceAfterTitle(item.Icon).AddText(item.Desc)
                                        .AddText(string.Format(CoreMain.Loc.GS("[RealEstatePanel.SellPriceFormat]"),
                                            CustomHelper.MoneyFormat(itemPrice)), "ItemPriceBox")
                                        .AddOption( ConstantVariable.LocStr.Buy
                                            , () =>
                                            {
                                                // The price and name were captured when the button
                                                // was built. If `BuyItem` fails, nothing else runs,
                                                // so stock and the saved store stay unchanged.
                                                if (CurrentLife.BuyItem(storeItemName,item,itemPrice))
                                                {
                                                    App.Make<AchivementTaskCenter>().TaskCheck(
                                                        EnumTaskJudge.Market, EnumMarketFunction.Buy, item.ItemType);
                                                    // The sale is recorded before the save, so a reopen
                                                    // of the panel sees the reduced stock.
                                                    storeData.HandleSellProduct(item);
                                                    SaveStoreData();
                                                    var msg = string.Format(
                                                        CoreMain.Loc.GS("[BookStoreCoffeeBar.BuyRecomendItemSuccessFormat]"),
                                                        storeItemName,
                                                        CustomHelper.MoneyFormat(itemPrice));
                                                    DialogFactory.Dialog(EnumDialogType.PhoneTips).SetTitle(CoreMain.Loc.GS("[BuyItem.BuySuccess]")).AddText(msg).Show(EnumDialogPriorityType.CurrentIfHas, null, EnumSfxAudio.ClickNormalButton, false);
                                                    CurrentLife.HistoryRecordAdd(msg);
                                                    // Repeats the sold-out styling on the live button
                                                    // once the last unit sells, so the panel does not
                                                    // need reopening.
                                                    if (storeData.GetItemStoreLeftNum(item) == 0)
                                                    {;
                                                        btn.onClick.RemoveAllListeners();
                                                        btn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                                                        btn.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                                                        btn.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                                                        btn.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                                                        string tagBgName = GetTagBgName();
                                                        btn.transform.Find(tagBgName+"/Price").GetComponent<TextMeshProUGUI>().text = $"<color=#565656>{btn.transform.Find(tagBgName+"/Price").GetComponent<TextMeshProUGUI>().text}</color>";
                                                        btn.transform.Find("Icon/tag1").gameObject.SetActive(false);
                                                        btn.transform.Find("Icon/tag2").gameObject.SetActive(true);
                                                        btn.transition = Selectable.Transition.None;
                                                    }
                                                }
                                            })
                                        .AddOption(ConstantVariable.LocStr.Cancel).Show(EnumDialogPriorityType.CurrentIfHas, null, EnumSfxAudio.ClickNormalButton);
                                }
                                else
                                {
                                    // A plain dialog with only the name, icon, description and OK.
                                    DialogFactory.Dialog().SetTitle(storeItemName).AddImageReferenceAfterTitle(item.Icon).AddText(item.Desc)
                                        .AddOption(ConstantVariable.LocStr.OK).Show(EnumDialogPriorityType.CurrentIfHas, null, EnumSfxAudio.ClickNormalButton);
                                }
                            }
                        );
                    }
                }
            }
        }
    }
}
