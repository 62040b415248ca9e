using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 农场事件
    /// A change on the player's farm: what was done (Action: the LifeEventHelper event's name), to what (Target: a
    /// crop, seed, plot or order), how many, and the money it moved (a cost is negative).
    /// </summary>
    public class EventFarm : IEvent
    {
        public int AggregateID { get; set; }

        public string Action { get; set; }

        public string Target { get; set; }

        public int Count { get; set; }

        public long Money { get; set; }

        public void FillData(string action, string target, int count, long money)
        {
            Action = action;
            Target = target;
            Count = count;
            Money = money;
        }
    }
}
