namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 骰子状态
    /// A die of the player's: not thrown this turn, or thrown (its number counts).
    /// </summary>
    public enum EnumDiceState
    {
        NotSet,
        Thrown,
    }
}
