// Stand-in for CatLib.EventDispatcher.EventDispatcher: calls an event's listeners in order when it is raised.
using System;
using System.Collections.Generic;

namespace CatLib.EventDispatcher
{
    public class EventDispatcher : IEventDispatcher
    {
        private readonly Dictionary<string, List<EventHandler>> listeners = new Dictionary<string, List<EventHandler>>();

        /// <summary>Adds handler to eventName, after the listeners already there; a handler already listening is not added twice.</summary>
        public bool AddListener(string eventName, EventHandler handler)
        {
            if (!listeners.TryGetValue(eventName, out var list))
            {
                listeners[eventName] = list = new List<EventHandler>();
            }
            if (list.Contains(handler))
            {
                return false;
            }
            list.Add(handler);
            return true;
        }

        /// <summary>Removes handler from eventName; with no handler, removes all of the event's listeners.</summary>
        public bool RemoveListener(string eventName, EventHandler handler = null)
        {
            if (!listeners.TryGetValue(eventName, out var list))
            {
                return false;
            }
            if (handler == null)
            {
                return listeners.Remove(eventName);
            }
            return list.Remove(handler);
        }

        /// <summary>Calls the listeners of eventName in order, over a copy, so a listener may add or remove listeners. False when none listens.</summary>
        public bool Raise(string eventName, object sender = null, EventArgs e = null)
        {
            if (!listeners.TryGetValue(eventName, out var list) || list.Count == 0)
            {
                return false;
            }
            foreach (var handler in list.ToArray())
            {
                handler(sender, e);
            }
            return true;
        }
    }
}
