using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 子女婚恋事件
    /// A child of the self player (AggregateID) started dating, married or broke up with the person PartnerID.
    /// </summary>
    public class EventChildMarriage : IEvent
    {
        public int AggregateID { get; set; }

        public int PartnerID { get; set; }

        public bool IsMarried { get; set; }

        public bool IsDating { get; set; }

        public bool IsBreakUp { get; set; }
    }
}
