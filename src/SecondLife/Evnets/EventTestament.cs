using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 遗嘱事件
    /// The heir of the life's money was chosen: the player TestamentID, by the default rule or by the player.
    /// </summary>
    public class EventTestament : IEvent
    {
        public int AggregateID { get; set; }

        public bool IsDefaultRule { get; set; }

        public int TestamentID { get; set; }
    }
}
