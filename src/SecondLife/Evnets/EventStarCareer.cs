using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 明星事业事件
    /// A star's career changed (Reason: an order, a raise, guidance …): the heat, star weight, cash and contract
    /// salary after it.
    /// </summary>
    public class EventStarCareer : IEvent
    {
        public int AggregateID { get; set; }

        public string Reason { get; set; }

        public int Heat { get; set; }

        public int StarWeight { get; set; }

        public long Money { get; set; }

        public long Salary { get; set; }

        public void FillData(string reason, int heat, int starWeight, long money, long salary)
        {
            Reason = reason;
            Heat = heat;
            StarWeight = starWeight;
            Money = money;
            Salary = salary;
        }
    }
}
