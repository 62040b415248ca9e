using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeQuestion
{
    /// <summary>
    /// 做事答题事件
    /// A card is done by answering this question: the screen that shows the card asks it.
    /// </summary>
    public class UIEventDoThingsQuestion : IEvent
    {
        public int AggregateID { get; set; }

        public Question QuestionConfig { get; set; }
    }
}
