namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 出牌条件
    /// What playing a card asks: the dice add up to at least Value, Value dice show the same number, a die shows
    /// Value, or Value coins are paid.
    /// </summary>
    public enum EnumCardRequire
    {
        DiceSum,
        DiceSame,
        DiceHas,
        Coin,
    }
}
