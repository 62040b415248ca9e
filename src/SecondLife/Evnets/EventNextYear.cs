using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 新一年事件
    /// The life went on into its year GameTime.
    /// </summary>
    public class EventNextYear : IEvent
    {
        public int AggregateID { get; set; }

        public int GameTime { get; set; }

        public void FillData(int gameTime)
        {
            GameTime = gameTime;
        }
    }
}
