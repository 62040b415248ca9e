namespace SecondLife.Game.LifeQuestion
{
    /// <summary>
    /// 小游戏配置
    /// The mini-game a card is played as: its name and what it is about.
    /// </summary>
    public class MiniGameConfig
    {
        public string Name;

        public string Description;
    }
}
