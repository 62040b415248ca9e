using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 界面刷新事件
    /// What the main screen shows of the player (name, place, status) changed; the screen reads it again.
    /// </summary>
    public class EventUIRefresh : IEvent
    {
        public int AggregateID { get; set; }
    }
}
