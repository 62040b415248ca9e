using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 健身房事件
    /// The player bought the membership card Name, or did the workout Name, for Money (a cost is negative).
    /// </summary>
    public class EventGym : IEvent
    {
        public int AggregateID { get; set; }

        public string Name { get; set; }

        public long Money { get; set; }

        public void FillData(string name, long money)
        {
            Name = name;
            Money = money;
        }
    }
}
