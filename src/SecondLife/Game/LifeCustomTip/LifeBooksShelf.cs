using System.Collections.Generic;
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeItem;
using SecondLife.UI;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 书架
    /// The book store's reading shelf (the List of BookItem shown with): one button per book (BookN). Picking one
    /// tells what is read, uses up the year's read (behaviour BookStoreReadBook), applies the book's results to the
    /// reader and closes the shelf; closing it without a pick uses up nothing.
    /// </summary>
    public class LifeBooksShelf : CustomTipBase
    {
        public const string ReadBookBehavior = "BookStoreReadBook";

        protected override void OnShow(object userData)
        {
            var books = (List<BookItem>)userData;
            AddText("Title", Constant.LocStr.BookStore);
            for (int i = 0; i < books.Count; i++)
            {
                var book = books[i];
                AddButton("Book" + i, book.Name, () =>
                {
                    DialogFactory.Dialog(EnumDialogType.Prompt, EnumDialogStyle.RightDecide, EnumActivitiesType.BookStore, EnumAnimType.Normal)
                        .SetTitle(book.Name)
                        .AddText(book.DialogContent)
                        .Show(EnumDialogPriorityType.Raise);
                    Life.CurrentLife.TriggerBehavior(ReadBookBehavior);
                    App.Make<LifeCondition>().InitCurrentPlayer(LifePlayer.SelfPlayer);
                    App.Make<Influence>().GetResult(book.BonusResult);
                    Close();
                });
            }
        }
    }
}
