using System.Collections.Generic;
using WingjoyEventSource.Runtime.API;

namespace WingjoyEventSource.Runtime.Helper
{
    /// <summary>
    /// 事件缓存
    /// The one list of events made but not saved yet: callers add to it and hand it to IEventStore.Save, which
    /// empties it.
    /// </summary>
    public static class WingjoyEventCache
    {
        private static readonly List<IEvent> s_Events = new List<IEvent>();

        public static List<IEvent> GetEventList()
        {
            return s_Events;
        }
    }
}
