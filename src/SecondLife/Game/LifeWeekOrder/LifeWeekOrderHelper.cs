using CatLib;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;

namespace SecondLife.Game.LifeWeekOrder
{
    /// <summary>
    /// 周目助手
    /// Values kept in the save for all its lives (周目), by key: the tombstone records of finished lives, the day of
    /// the last share.
    /// </summary>
    public static class LifeWeekOrderHelper
    {
        /// <summary>The value kept under the key; null for none.</summary>
        public static string GetValueInDB(string key)
        {
            return ((SQLLiteEventStore)App.Make<IEventStore>()).ReadRecord(key);
        }

        /// <summary>Keeps the value under the key, in place of the one kept before.</summary>
        public static void UpdateValueInDB(string key, string value)
        {
            ((SQLLiteEventStore)App.Make<IEventStore>()).WriteRecord(key, value);
        }
    }
}
