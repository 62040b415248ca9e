using System.Linq;
using CatLib;
using SecondLife.Data;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDialogDefine
{
    /// <summary>
    /// 彩票购买块
    /// The ticket of a lottery buy dialog (LotteryBuyItemN, its number in Number): the number is drawn when it is
    /// built and again at OnBtnNext; BuyLottery buys the ticket of the number shown.
    /// </summary>
    public class LotteryBuyItem
    {
        /// <summary>The price of a ticket before the talents.</summary>
        public const int BasePrice = 200;

        /// <summary>The digits of a ticket's number.</summary>
        public const int NumberLength = 7;

        private TextMeshProUGUI m_NumberText;

        /// <summary>The dialog the ticket stands in, closed once the ticket is bought.</summary>
        public DialogObject dialogObject;

        /// <summary>The number of the ticket shown.</summary>
        public string Number { get; private set; }

        /// <summary>A ticket's price for the self player: the base price changed by the lottery talent's percent.</summary>
        public static int Price => (int)(BasePrice * (100 + (int)Life.CurrentLife.TalentValue.SpecialCaiPiaoKuangRen.LowLotteryPricePercent) / 100f);

        internal void Build(Transform node)
        {
            var number = new GameObject("Number", typeof(RectTransform));
            number.transform.SetParent(node, false);
            m_NumberText = number.AddComponent<TextMeshProUGUI>();
            OnBtnNext();
        }

        /// <summary>Draws another number for the ticket.</summary>
        public void OnBtnNext()
        {
            var random = App.Make<IFixedRandom>();
            Number = string.Concat(Enumerable.Range(0, NumberLength).Select(_ => random.Range(0, 10).ToString()));
            m_NumberText.text = Number;
        }

        /// <summary>
        /// Buys the ticket of the number shown, marked as a lucky number when isLucky: the dialog closes and the
        /// purchase is told, or, with the cash short, that it is refused.
        /// </summary>
        public void BuyLottery(DialogObject dia, bool isLucky)
        {
            int price = Price;
            string title = CoreMain.Loc.GS("[LotteryTicketStation.Buy]");
            dia.Close();
            if (!Life.CurrentLife.BuyLottery(Number, isLucky, price))
            {
                DialogFactory.Dialog().SetTitle(title).AddText(CoreMain.Loc.GS("[Lottery.MoneyNotEnough]")).Show();
                return;
            }
            string text = string.Format(CoreMain.Loc.GS("[Lottery.BuySuccess]"), Number, price.MoneyFormat());
            Life.CurrentLife.HistoryRecordAdd(text);
            DialogFactory.Dialog().SetTitle(title).AddText(text).Show();
        }
    }
}
