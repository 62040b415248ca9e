/*
 * Shows a shop panel for the BookStore passed in when the panel opens, listing its for-sale books
 * as buttons with icon, name, price and tag. Opening resolves the store's GUID lists to BookItem
 * records through the item database, then builds one button per for-sale book. Clicking a book
 * opens a dialog that reads the current stock and price, lets the player pick a quantity and hands
 * the choice to BuyBook. A successful purchase broadcasts a UI message, shows and records a
 * summary, and restyles the button as sold out once stock reaches zero.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.Helper;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeItem;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDialog;
using SecondLife.API;
using Wingjoy.Framework.Runtime.HotFix;
using SecondLife.UI;
using SecondLife.Data;
using SecondLife.Game.LifeStore;
using Cysharp.Threading.Tasks;
using static Wingjoy.Framework.Runtime.CoreMain;
using static SecondLife.Data.Life;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class BuyBookPanel : GeneralActivityUIForm
    {
        private string PanelDialogTitle => Constant.LocStr.BookStore;
        /// <summary>
        /// Looked up once in OnInit; InitBooksData needs it on every open to turn GUIDs into books.
        /// </summary>
        private ItemDatabase itemDatabase;
        private BookStore bookStore;
        /// <summary>
        /// Both lists are rebuilt from the current store on each open, so nothing carries over from
        /// an earlier store.
        /// </summary>
        private List<BookItem> bookShelfBooks;
        private List<BookItem> forSaleBooks;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            itemDatabase = DatabaseSet.GetDatabase<ItemDatabase>();
            m_TitleLabelTextMeshProUGUI.text = PanelDialogTitle;
            // 调整间隔
            m_ScrollScrollRect.transform.Find("Viewport/Content").GetComponent<VerticalLayoutGroup>().padding = new RectOffset(0, 0, 35, 0);
        }

        /// <summary>
        /// userData must be the BookStore to display; the book lists and buttons are built from it
        /// right away.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            bookStore = (BookStore)userData;
            InitBooksData();
            LoadBooks();
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            // ClearScrollAndCache runs after the base close, as the panel's own teardown step.
            base.OnClose(userData, closeComplete);
            ClearScrollAndCache();
        }

        /// <summary>
        /// Each GUID is resolved with one database lookup, and the list keeps the store's order, so
        /// buttons appear in SellingItemGUID order.
        /// </summary>
        private void InitBooksData()
        {
            bookShelfBooks = new List<BookItem>();
            foreach (string guid in bookStore.bookShelfBooksGUIDs)
            {
                bookShelfBooks.Add(itemDatabase.GetBookByGUID(guid));
            }
            forSaleBooks = new List<BookItem>();
            foreach (string itemGUID in bookStore.SellingItemGUID)
            {
                forSaleBooks.Add(itemDatabase.GetBookByGUID(itemGUID));
            }
        }

        private void LoadBooks()
        {
            foreach (BookItem book in forSaleBooks)
            {
                Button btn = LoadItemtButton(book.Icon, book.Name, bookStore.GetItemPrice(book), null, false, book.TagContent);
                // Clears the listeners already on the button so a click runs only the handler
                // added below.
                btn.onClick.RemoveAllListeners();
                CustomHelper.AddListenerWithAudio(btn, () =>
                {
                    // cost and buy are filled by the out parameters later in the dialog chain; the
                    // closures below read them through these captured variables.
                    TextMeshProUGUI cost = null;
                    Button buy = null;
                    int num = 1;
                    // Stock and price are read when the player clicks rather than when the panel
                    // was built, so earlier purchases in the same session are reflected.
                    int bookNumMax = bookStore.GetItemStoreLeftNum(book);
                    int singlePrice = bookStore.GetItemPrice(book);
                    var dia = DialogFactory
                        .Dialog()
                        .SetTitle(book.Name)
                        .AddImageReferenceAfterTitle(book.Icon)
                        .AddText(book.Desc)
                        .AddText(string.Format(Loc.GS("[RealEstatePanel.SellPriceFormat]"), bookStore.GetItemPrice(book)))
                        .AddText(string.Format(Loc.GS("[BookStore.StockFormat]") + Loc.GS("[BookStore.BookFormat]"), bookNumMax));
                    if (bookNumMax > 0)
                    {
                        // 购买书本
                        dia
                            // 数量选择
                            .AddItemInfoCountControl(1, 0, bookNumMax, count =>
                            {
                                num = (int)count;
                                cost.text = string.Format(Loc.GS("[BookStore.BuyFormat]"), num, Loc.GS("[BookStore.BookFormat]"), CustomHelper.MoneyFormat(num * singlePrice));
                                // The null check is needed because the callback can fire before
                                // AddOption has assigned buy.
                                if (buy != null) buy.interactable = num > 0;
                            }, out _)
                            .AddText(string.Format(Loc.GS("[BookStore.TotalMoneyFormat]"), CustomHelper.MoneyFormat(num * singlePrice)), out cost)
                            .AddOption(Constant.LocStr.Buy, EnumEventType.None, out buy, () =>
                            {
                                // num holds the quantity at the moment Buy is pressed. For
                                // example, 3 copies at 40 each charge 120.
                                BuyBook(book, singlePrice, num, btn);
                            })
                            .AddOption(Constant.LocStr.Cancel)
                            .Show(priorityType: EnumDialogPriorityType.CurrentLife);
                        // Runs after Show to replace the plain total line with the BuyFormat text
                        // for the starting quantity. With num 1 and singlePrice 25 it shows 1 copy
                        // for MoneyFormat(25).
                        cost.text = string.Format(Loc.GS("[BookStore.BuyFormat]"), num, Loc.GS("[BookStore.BookFormat]"), CustomHelper.MoneyFormat(num * singlePrice));
                    }
                    else
                    {
                        // 没货
                        dia
                            .AddText(Loc.GS("[BookStore.SoldOut]"))
                            .AddOption(Constant.LocStr.Cancel)
                            .Show();
                    }
                });
                // A book with no stock left at build time gets no click handler, so its dialog can
                // never open. Its sprites, price colour and tag icons switch to the disabled set,
                // and the transition is turned off so the button shows no press tint.
                if (bookStore.GetItemStoreLeftNum(book) == 0)
                {
                    btn.onClick.RemoveAllListeners();
                    btn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                    btn.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                    btn.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                    btn.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                    // GetTagBgName chooses which tag background holds the price label for this
                    // book's tag content.
                    string tag = GetTagBgName(book.TagContent);
                    btn.transform.Find($"{tag}/Price").GetComponent<TextMeshProUGUI>().text = "<color=#565656>" + btn.transform.Find($"{tag}/Price").GetComponent<TextMeshProUGUI>().text + "</color>";
                    btn.transform.Find($"Icon/tag1").gameObject.SetActive(false);
                    btn.transform.Find($"Icon/tag2").gameObject.SetActive(true);
                    btn.transition = Selectable.Transition.None;
                }
            }
        }

        // 订书购买
        public void BuyBook(BookItem book, int singlePrice, int num, Button btn)
        {
            // A zero entry in ProductStoreDic only shows a warning, and nothing is bought.
            if (bookStore.ProductStoreDic[book.GUID] == 0)
            {
                DialogFactory.Dialog(EnumDialogType.Warning)
                    .SetTitle(PanelDialogTitle)
                    .AddText(Loc.GS("[BookStore.NotEnoughStoreNum]"))
                    .Show();
            }
            else
            {
                // BuyItem's result decides everything below; when it returns false this method
                // does nothing further.
                if (CurrentLife.BuyItem(book.Name, book, singlePrice, num, "", false, false))
                {
                    // Other UI listening for BuyBookSuccess receive the book GUID and the quantity
                    // bought.
                    CoreHotFix.UI.SendUIMessage("BuyBookSuccess", new System.Collections.Generic.KeyValuePair<string, int>(book.GUID, num));
                    // 购买图书成功
                    string dialogStr = string.Format(Loc.GS("[BookStore.BuyBookSuccessFormat]"), num, book.Name, CustomHelper.MoneyFormat(singlePrice * num));
                    // Both stock counters must be zero before the button is disabled. The styling
                    // matches the sold-out block in LoadBooks, so the two should be changed
                    // together.
                    if (bookStore.ProductStoreDic[book.GUID] == 0 && bookStore.GetItemStoreLeftNum(book) == 0)
                    {
                        btn.onClick.RemoveAllListeners();
                        btn.GetComponent<Image>().sprite = iconAtlas.GetSprite("Store_Commodity_Disable");
                        btn.transform.Find("TagBg0").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityOne2");
                        btn.transform.Find("TagBg2").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityThree2");
                        btn.transform.Find("TagBg3").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_Store_PeculiarityFour2");
                        string tag = GetTagBgName(book.TagContent);
                        btn.transform.Find($"{tag}/Price").GetComponent<TextMeshProUGUI>().text = "<color=#565656>" + btn.transform.Find($"{tag}/Price").GetComponent<TextMeshProUGUI>().text + "</color>";
                        btn.transform.Find($"Icon/tag1").gameObject.SetActive(false);
                        btn.transform.Find($"Icon/tag2").gameObject.SetActive(true);
                        btn.transition = Selectable.Transition.None;
                    }
                    DialogFactory
                        .Dialog(EnumDialogType.Warning)
                        .SetTitle(PanelDialogTitle)
                        .AddText(dialogStr)
                        .Show();
                    // The history entry uses the same string as the success dialog.
                    CurrentLife.HistoryRecordAdd(dialogStr, EnumDecsribeStyle.Normal);
                }
            }
        }
    }
}
