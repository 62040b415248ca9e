using System;
using System.Collections.Generic;
using WingjoyEventSource.Runtime.API;

namespace WingjoyEventSource.Runtime.Implement
{
    /// <summary>
    /// 消息总线
    /// Commands are handled at once; their events are saved in the event store, then handed to the handlers
    /// registered for each event's type, in the order of registration.
    /// </summary>
    public class MessageBus : IMessageBus
    {
        private readonly IEventStore m_EventStore;

        private readonly Dictionary<Type, List<Action<object>>> m_Handlers = new Dictionary<Type, List<Action<object>>>();

        public MessageBus(IEventStore eventStore)
        {
            m_EventStore = eventStore;
        }

        public void SendCommand(ICommand command)
        {
            var events = command.Handle();
            var handled = new List<IEvent>(events);
            m_EventStore.Save(events);
            foreach (var ev in handled)
            {
                if (!m_Handlers.TryGetValue(ev.GetType(), out var handlers))
                {
                    continue;
                }
                foreach (var handler in handlers.ToArray())
                {
                    handler(ev);
                }
            }
        }

        public void RegisterEventHandler<T>(Action<T> handler)
        {
            if (!m_Handlers.TryGetValue(typeof(T), out var handlers))
            {
                m_Handlers[typeof(T)] = handlers = new List<Action<object>>();
            }
            handlers.Add(ev => handler((T)ev));
        }

        public void RemoveEventHandlers<T>()
        {
            m_Handlers.Remove(typeof(T));
        }
    }
}
