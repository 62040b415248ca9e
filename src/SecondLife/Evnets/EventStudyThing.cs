using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 学习事情事件
    /// A student did the study card of this ThingId (an art card when IsArt), and it succeeded or not.
    /// </summary>
    public class EventStudyThing : IEvent
    {
        public int AggregateID { get; set; }

        public int ThingId { get; set; }

        public bool IsArt { get; set; }

        public bool Success { get; set; }

        public void FillData(int thingId, bool isArt, bool success)
        {
            ThingId = thingId;
            IsArt = isArt;
            Success = success;
        }
    }
}
