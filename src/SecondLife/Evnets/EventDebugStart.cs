using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 调试开始事件
    /// A developer's cheat set the life to another state; the main screen reads the player and the history again.
    /// </summary>
    public class EventDebugStart : IEvent
    {
        public int AggregateID { get; set; }
    }
}
