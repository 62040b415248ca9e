using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeQuestion
{
    /// <summary>
    /// 做事小游戏事件
    /// A card is done by playing this mini-game: the screen that shows the card starts it.
    /// </summary>
    public class UIEventDoThingsMiniGame : IEvent
    {
        public int AggregateID { get; set; }

        public MiniGameConfig MiniGameConfig { get; set; }
    }
}
