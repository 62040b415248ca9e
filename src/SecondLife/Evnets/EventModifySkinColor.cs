using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 肤色变化事件
    /// A player's skin was made the shade Value, from 0 (the lightest) to 100 (the darkest).
    /// </summary>
    public class EventModifySkinColor : IEvent
    {
        public int AggregateID { get; set; }

        public int Value { get; set; }

        public void FillData(int value)
        {
            Value = value;
        }
    }
}
