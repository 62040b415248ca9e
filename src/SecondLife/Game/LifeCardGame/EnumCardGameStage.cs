namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 卡牌对局阶段
    /// Where the match as a whole stands: dealing the first cards, played turn by turn, won, or left.
    /// </summary>
    public enum EnumCardGameStage
    {
        StartGame,
        Gaming,
        GameOver,
        Exit,
    }
}
