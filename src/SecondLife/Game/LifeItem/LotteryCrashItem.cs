/*
 * Builds a ticket-count text and a scratch button under the given node, then on each click
 * scratches the first held ticket that is still open through Life.CurrentLife.CrashLottery. The
 * ticket number and prize words are kept as the last result, added to the life's history, and
 * shown above the count of open tickets. Build must run before Crash or Refresh, since both use
 * the text and button it makes.
 */
using System.Collections.Generic;
using System.Linq;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 刮彩票块
    /// The scratching of a lottery dialog (LotteryCrashItemN): Tickets tells the tickets of this year still to
    /// scratch and the last one's prize; Crash scratches the next. Once none is left Crash is not interactable.
    /// </summary>
    public class LotteryCrashItem
    {
        private TextMeshProUGUI m_Text;

        private Button m_Crash;

        /// <summary>
        /// Empty at first, so before any scratch the text shows only a blank line and then the
        /// count.
        /// </summary>
        private string m_LastResult = "";

        /// <summary>The dialog the scratching stands in.</summary>
        public DialogObject diaCrashLottery;

        /// <summary>What a prize pays, and the words that tell it.</summary>
        public static (long, string) GetPriceInfo(EnumLotteryPrize prize)
        {
            long money = DatabaseSet.GetDatabase<LotteryDatabase>().GetMoney(prize);
            // The prize's localized line is looked up by a key such as "[EnumLotteryPrize.X]",
            // with the formatted money filling its first placeholder.
            string text = string.Format(CoreMain.Loc.GS("[EnumLotteryPrize." + prize + "]"), money.MoneyFormat());
            return (money, text);
        }

        internal void Build(Transform node)
        {
            var text = new GameObject("Tickets", typeof(RectTransform));
            text.transform.SetParent(node, false);
            m_Text = text.AddComponent<TextMeshProUGUI>();
            var crash = new GameObject("Crash", typeof(RectTransform));
            crash.transform.SetParent(node, false);
            var label = new GameObject("Text", typeof(RectTransform));
            label.transform.SetParent(crash.transform, false);
            label.AddComponent<TextMeshProUGUI>().text = CoreMain.Loc.GS("[Lottery.Crash]");
            m_Crash = crash.AddComponent<Button>();
            m_Crash.onClick.AddListener(Crash);
            // Refreshing here disables the button from the start when no open ticket is held.
            Refresh();
        }

        /// <summary>
        /// A ticket counts as open only while ProductTime is 1 and LotteryPrize is still None, so
        /// it drops out once either changes.
        /// </summary>
        private static List<LotteryData> Unscratched()
        {
            return Life.CurrentLife.HoldItems.OfType<LotteryData>()
                .Where(o => o.ProductTime == 1 && o.LotteryPrize == EnumLotteryPrize.None).ToList();
        }

        private void Crash()
        {
            var ticket = Unscratched().FirstOrDefault();
            if (ticket == null)
            {
                // A click with no open ticket leaves the last result and the history unchanged.
                return;
            }
            var prize = Life.CurrentLife.CrashLottery(ticket);
            m_LastResult = ticket.IspNumber + "：" + GetPriceInfo(prize).Item2;
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Lottery.CrashHistory]"), m_LastResult));
            // Recounts the open tickets, so the button turns off after the last one is scratched.
            Refresh();
        }

        private void Refresh()
        {
            var left = Unscratched();
            m_Text.text = m_LastResult + "\n" + string.Format(CoreMain.Loc.GS("[Lottery.LeftTickets]"), left.Count);
            m_Crash.interactable = left.Count > 0;
        }
    }
}
