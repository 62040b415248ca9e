using System.Collections.Generic;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 游戏卡事件
    /// The self player's game cards changed: Packs card packs bought (for Money, a cost is negative) or opened (a
    /// negative number), or the cards of CardIDs gained or sold (Sold) for Money.
    /// </summary>
    public class EventGameCard : IEvent
    {
        public int AggregateID { get; set; }

        public int Packs { get; set; }

        public long Money { get; set; }

        public bool Sold { get; set; }

        public List<string> CardIDs { get; set; } = new List<string>();

        public void FillData(int packs, long money, IEnumerable<string> cardIDs, bool sold = false)
        {
            Packs = packs;
            Money = money;
            CardIDs.AddRange(cardIDs);
            Sold = sold;
        }
    }
}
