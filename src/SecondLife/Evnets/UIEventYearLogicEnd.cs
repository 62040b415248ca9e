using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 年度逻辑结束事件
    /// The turn of the year is done (its events and their dialogs raised); the main screen lets the next one come.
    /// </summary>
    public class UIEventYearLogicEnd : IEvent
    {
        public int AggregateID { get; set; }

        public int GameTime { get; set; }
    }
}
