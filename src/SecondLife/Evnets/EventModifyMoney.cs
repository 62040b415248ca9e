using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 金钱变化事件
    /// A player's cash changed by Money (a cost is negative).
    /// </summary>
    public class EventModifyMoney : IEvent
    {
        public int AggregateID { get; set; }

        public long Money { get; set; }

        public void FillData(long money)
        {
            Money = money;
        }
    }
}
