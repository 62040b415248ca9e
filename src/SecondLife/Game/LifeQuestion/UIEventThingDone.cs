using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeQuestion
{
    /// <summary>
    /// 做事完成事件
    /// A card was done, with success or not; its results are applied.
    /// </summary>
    public class UIEventThingDone : IEvent
    {
        public int AggregateID { get; set; }

        public bool Success { get; set; }
    }
}
