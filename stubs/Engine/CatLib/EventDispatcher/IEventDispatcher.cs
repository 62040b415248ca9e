// Stand-in for CatLib.EventDispatcher.IEventDispatcher: named events with EventHandler listeners.
using System;

namespace CatLib.EventDispatcher
{
    public interface IEventDispatcher
    {
        bool AddListener(string eventName, EventHandler handler);
        bool RemoveListener(string eventName, EventHandler handler = null);
        bool Raise(string eventName, object sender = null, EventArgs e = null);
    }
}
