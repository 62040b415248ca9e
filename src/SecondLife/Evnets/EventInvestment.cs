using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 投资交易事件
    /// A trade of the player on the market: Number shares of a stock (none for a fund) bought or sold for Money.
    /// </summary>
    public class EventInvestment : IEvent
    {
        public int AggregateID { get; set; }

        public string Name { get; set; }

        public int Number { get; set; }

        public long Money { get; set; }

        public bool IsBuy { get; set; }

        public void FillData(string name, int number, long money, bool isBuy)
        {
            Name = name;
            Number = number;
            Money = money;
            IsBuy = isBuy;
        }
    }
}
