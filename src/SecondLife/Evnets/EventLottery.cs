using SecondLife.Game.LifeItem;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 彩票事件
    /// The player bought the lottery ticket Number for Money (negative), or scratched it and won Prize and Money.
    /// </summary>
    public class EventLottery : IEvent
    {
        public int AggregateID { get; set; }

        public string Number { get; set; }

        public EnumLotteryPrize Prize { get; set; }

        public long Money { get; set; }

        public void FillData(string number, EnumLotteryPrize prize, long money)
        {
            Number = number;
            Prize = prize;
            Money = money;
        }
    }
}
