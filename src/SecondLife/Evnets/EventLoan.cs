using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 贷款事件
    /// A loan of the player: granted (Money paid out to the cash, positive) or paid back (negative).
    /// </summary>
    public class EventLoan : IEvent
    {
        public int AggregateID { get; set; }

        public string Description { get; set; }

        public long Money { get; set; }

        public void FillData(string description, long money)
        {
            Description = description;
            Money = money;
        }
    }
}
