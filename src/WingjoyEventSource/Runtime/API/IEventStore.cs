using System.Collections.Generic;

namespace WingjoyEventSource.Runtime.API
{
    /// <summary>
    /// 事件存储
    /// The save: Save appends the events to the current world's journal together with the state they led to, and
    /// clears the list.
    /// </summary>
    public interface IEventStore
    {
        void Save(List<IEvent> events);
    }
}
