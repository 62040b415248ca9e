/*
 * Runs the bookstore activity panel. On init it loads the item database and the shelf book prefab,
 * builds the read, buy and coffee bar buttons, and listens for purchase messages. On each open it
 * restores or creates the store's stock, then runs the bookstore's activity events. The generated
 * BookStore is kept as user data of the life's "GetBookStoreData" behavior, so while that behavior
 * stays triggered the same books, prices and stock are reused instead of rolled again, and each
 * successful purchase writes the lowered stock back there. Reading is gated by the
 * "BookStoreReadBook" and "AdsBookStoreReadBook" behaviors: one free read, then one more after an
 * ad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCustomTip;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeStore;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using static SecondLife.Data.Life;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class BookStorePanel : GeneralActivityUIForm
    {
        /// <summary>
        /// 道具数据库
        /// </summary>
        private ItemDatabase itemDatabase;

        /// <summary>
        /// Used both as the panel title and as the title of every dialog this panel opens.
        /// </summary>
        private string PanelDialogTitle => Constant.LocStr.BookStore;

        /// <summary>
        /// Each of these properties resolves the service from the container on every access instead
        /// of caching it.
        /// </summary>
        private IRepository Repository => App.Make<IRepository>();

        private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();

        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();

        private IMessageBus MessageBus => App.Make<IMessageBus>();

        /// <summary>
        /// 书店
        /// </summary>
        private BookStore bookStore;

        /// <summary>
        /// 预制体
        /// </summary>
        private GameObject bookshelfBookItem;

        /// <summary>
        /// 书架上的书籍
        /// </summary>
        private List<BookItem> bookShelfBooks;

        /// <summary>
        /// 卖出的书籍
        /// </summary>
        private List<BookItem> forSaleBooks;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Fetched once here; GetBookStoreBooks relies on it on every open to pick books or
            // look them up by GUID.
            itemDatabase = DatabaseSet.GetDatabase<ItemDatabase>();
            // Template cloned once per shelf book in InitBooksShelf.
            bookshelfBookItem = DatabaseSet.GetAsset<GameObject>("BookshelfBookItem");
            // The button callbacks read bookShelfBooks and bookStore when clicked, not now, so
            // they see the values that OnOpen fills in later.
            LoadBookStoreButtons();
            RegistryUIMsg();
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        /// <param name="userData"></param>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            GetBookStoreBooks();
            CheckCoffeeBar();
            await App.Make<UIActivityEventHelper>().HandleActivityEvents(EnumActivitiesType.BookStore);
            // Set only after the activity events have been awaited, so the panel takes clicks once
            // they are done.
            GameObject.GetOrAddComponent<CanvasGroup>().blocksRaycasts = true;
        }

        private void RegistryUIMsg()
        {
            RegisterUIMessageReceiver(
                "BuyBookSuccess",
                userData =>
                {
                    // The payload must be a KeyValuePair of book GUID and bought count, or this
                    // cast throws; for example ("g1", 1) against a stock of 3 leaves 2.
                    var kvp = (KeyValuePair<string, int>)userData;
                    bookStore.ProductStoreDic[kvp.Key] -= kvp.Value;
                    // Triggering again stores the updated bookStore as the behavior's user data,
                    // so a fresh panel that restores from it sees the lowered stock.
                    CurrentLife.TriggerBehavior("GetBookStoreData", bookStore);
                });
        }

        /// <summary>
        /// 获取书店的书
        /// </summary>
        private void GetBookStoreBooks()
        {

            // The store is generated only while "GetBookStoreData" has not been triggered for the
            // current life.
            if (!CurrentLife.IsBehaviorTriggered("GetBookStoreData"))
            {
                // Both counts come from FixedRandom and are passed to GetBooksItem as the sizes of
                // the for-sale and shelf lists.
                var maxForSaleBooksCount = FixedRandom.Range(2, 3);
                var bookShelfMaxCount = FixedRandom.Range(4, 5);
                bookStore = new BookStore(EnumItemType.Book);
                (forSaleBooks, bookShelfBooks) = itemDatabase.GetBooksItem(bookShelfMaxCount, maxForSaleBooksCount);

                foreach (var item in forSaleBooks)
                {
                    //初始化物品到售货数据
                    bookStore.SellingItemGUID.Add(item.GUID);
                    //添加售卖书籍的价格
                    bookStore.PriceDic.Add(item.GUID, (int)item.Price.GetRegionPrice());
                    //添加可购买数量
                    bookStore.ProductStoreDic.Add(item.GUID, FixedRandom.Range(item.CanBuyNumEachYear.x, item.CanBuyNumEachYear.y));
                }
                // Only GUIDs are stored for the shelf, and the restore branch below rebuilds the
                // BookItem list from them.
                bookStore.bookShelfBooksGUIDs = bookShelfBooks.Select((BookItem o) => o.GUID).ToList();
                // Called only once the GUIDs, prices and stock entries for every for-sale book are
                // in place.
                bookStore.HandleTalent();

                // Marks the store as generated and keeps the whole BookStore as the behavior's
                // user data.
                CurrentLife.TriggerBehavior("GetBookStoreData", bookStore);
            }
            else if (bookStore == null)
            {
                // A null bookStore means this panel instance has not loaded the saved store yet.
                // If it is already set, the lists from an earlier open are kept unchanged.
                bookStore = (BookStore)CurrentLife.GetTriggerBehaviorUserData("GetBookStoreData");
                forSaleBooks = new List<BookItem>();
                foreach (var bookGuid in bookStore.SellingItemGUID)
                {
                    forSaleBooks.Add(itemDatabase.GetBookByGUID(bookGuid));
                }

                bookShelfBooks = new List<BookItem>();
                foreach (var bookGuid in bookStore.bookShelfBooksGUIDs)
                {
                    bookShelfBooks.Add(itemDatabase.GetBookByGUID(bookGuid));
                }
            }
        }

        private void LoadBookStoreButtons()
        {
            m_TitleLabelTextMeshProUGUI.text = PanelDialogTitle;


            //加载阅读按钮
            LoadGenericButton(iconAtlas.GetSprite("Img_BookStore"), CoreMain.Loc.GS("[BookStorePanel.ReadBook]"),
                () =>
                {
                    // The first read of the cycle is free and opens the shelf directly.
                    if (!CurrentLife.IsBehaviorTriggered("BookStoreReadBook"))
                    {
                        CustomTipFactory.Show<LifeBooksShelf>(bookShelfBooks, null);
                    }
                    else
                    {
                        // The free read is used up, so one more read is offered in exchange for
                        // watching an ad.
                        if (!CurrentLife.IsBehaviorTriggered("AdsBookStoreReadBook"))
                        {

                            DialogFactory.Dialog(EnumDialogType.First, EnumDialogStyle.RightDecide, EnumActivitiesType.BookStore, EnumAnimType.Normal)
                                .SetTitle(PanelDialogTitle)
                                .AddText(CoreMain.Loc.GS("[BookStorePanel.AdReadMore]"))
                                .AddAdOption(Constant.LocStr.LooKAd, "广告看书", () =>
                                {
                                    CustomTipFactory.Show<LifeBooksShelf>(bookShelfBooks, null);
                                    // Clearing the free-read marker lets a book picked from the
                                    // shelf set it again, while the ad marker set next blocks any
                                    // further ad offer.
                                    CurrentLife.ClearTirggerBehavior("BookStoreReadBook");
                                    CurrentLife.TriggerBehavior("AdsBookStoreReadBook", null);

                                }, requirePlatform: true)
                                .AddOption(Constant.LocStr.LetMeThink)
                                .Show(EnumDialogPriorityType.Raise, sfxAudio: EnumSfxAudio.SFX_UI_Click_4);
                        }
                        else
                        {
                            // Both the free read and the ad read are used, so only a notice is
                            // shown.
                            DialogFactory.Dialog(EnumDialogType.Prompt, EnumDialogStyle.RightDecide, EnumActivitiesType.BookStore, EnumAnimType.Normal)
                                .SetTitle(PanelDialogTitle)
                                .AddText(CoreMain.Loc.GS("[HadReadBookThisYear]"))
                                .Show(EnumDialogPriorityType.Raise, sfxAudio: EnumSfxAudio.SFX_UI_Click_4);
                        }
                    }
                }, sfxAudio: EnumSfxAudio.SFX_Bookstore_Normal);

            //加载逛书店按钮
            LoadGenericButton(iconAtlas.GetSprite("Img_Bookstore_BuyBooks"), CoreMain.Loc.GS("[BookStorePanel.BuyBook]"), async () =>
            {
                // The fade is awaited before BuyBookPanel opens. That panel receives this same
                // bookStore object, whose stock the BuyBookSuccess message lowers.
                await UIAnim.HideFade(this.GameObject);
                CoreHotFix.UI.Open<BuyBookPanel>(OpenMode.TopSwitch, bookStore);
            }, sfxAudio: EnumSfxAudio.SFX_Bookstore_Normal);

            //加载前往书店咖啡厅
            LoadGenericButton(iconAtlas.GetSprite("Img_Bookstore_CoffeeBar"), CoreMain.Loc.GS("[BookStoreCoffeeBar]"), async () =>
            {
                await UIAnim.HideFade(this.GameObject);
                // Opens the coffee bar panel the same way, passing its activity type instead of
                // the store.
                CoreHotFix.UI.Open<BookStoreCoffeeBarPanel>(OpenMode.TopSwitch, EnumActivitiesType.BookStoreCoffeeBar);
            }, sfxAudio: EnumSfxAudio.SFX_Bookstore_Normal);
        }

        private void CheckCoffeeBar()
        {
            var CoffeeBarName = CoreMain.Loc.GS("[BookStoreCoffeeBar]");
            var CoffeeBarHint = CoreMain.Loc.GS("[BookStoreCoffeeBar]");
            List<EnumActivitiesType> enumActivities = new() { EnumActivitiesType.BookStoreCoffeeBar };
            // Uses the same localized string as both name and hint when checking whether the
            // coffee bar activity is in the city.
            CheckActivityInCity(CoffeeBarName, CoffeeBarHint, enumActivities);
        }

        private void InitBooksShelf(Transform tipRoot)
        {
            var returnButton = tipRoot.Find("Return").GetComponent<Button>();
            // Existing listeners are removed first, so only the destroy handler runs on click.
            returnButton.onClick.RemoveAllListeners();
            returnButton.AddListenerWithAudio(() => { UnityEngine.Object.Destroy(tipRoot.gameObject); });


            var booksContent = tipRoot.Find("Root").Find("BooksContent");
            foreach (var book in bookShelfBooks)
            {
                // One button is cloned under BooksContent for each book in bookShelfBooks,
                // labelled with its name.
                var bookItem = UnityEngine.Object.Instantiate(this.bookshelfBookItem, booksContent).GetComponent<Button>();
                bookItem.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = book.Name;
                bookItem.onClick.RemoveAllListeners();
                bookItem.AddListenerWithAudio(() =>
                {
                    DialogFactory.Dialog(EnumDialogType.Prompt, EnumDialogStyle.RightDecide, EnumActivitiesType.BookStore, EnumAnimType.Normal)
                        .SetTitle(PanelDialogTitle)
                        .AddText(book.DialogContent)
                        .Show(EnumDialogPriorityType.Raise, sfxAudio: EnumSfxAudio.SFX_UI_Click_4);

                    // Marks the free read as used, so the next press of the read button goes to
                    // the ad dialog.
                    CurrentLife.TriggerBehavior("BookStoreReadBook", null);
                    // Applies the book's bonus through the Influence service right after its text
                    // is shown.
                    App.Make<Influence>().GetResult(book.BonusResult);
                    // Destroying the tip root also removes the book buttons cloned under it.
                    UnityEngine.Object.Destroy(tipRoot.gameObject);
                });
            }

        }
    }
}
