using SecondLife.Game.LifeTombstone;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 墓碑事件
    /// The tombstone style of index Idx was unlocked, or put in use.
    /// </summary>
    public class EventTombstone : IEvent
    {
        public int AggregateID { get; set; }

        public int Idx { get; set; }

        public EnumTombstoneEvent TombstoneEvent { get; set; }

        public void FillData(int idx, EnumTombstoneEvent tombstoneEvent)
        {
            Idx = idx;
            TombstoneEvent = tombstoneEvent;
        }
    }
}
