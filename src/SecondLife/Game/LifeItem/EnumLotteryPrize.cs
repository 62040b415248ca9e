namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 彩票奖项
    /// What a lottery ticket won: None until it is scratched, Miss when it won nothing.
    /// </summary>
    public enum EnumLotteryPrize
    {
        None,
        Miss,
        Fifth,
        Fourth,
        Third,
        Second,
        First,
    }
}
