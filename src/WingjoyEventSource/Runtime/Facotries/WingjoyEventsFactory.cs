using WingjoyEventSource.Runtime.API;

namespace WingjoyEventSource.Runtime.Facotries
{
    /// <summary>
    /// 事件工厂
    /// Makes the events of the game.
    /// </summary>
    public static class WingjoyEventsFactory
    {
        /// <summary>A new event of type T for the aggregate of this ID, to be filled by the caller.</summary>
        public static T CreateEvent<T>(int aggregateID) where T : IEvent, new()
        {
            return new T { AggregateID = aggregateID };
        }
    }
}
