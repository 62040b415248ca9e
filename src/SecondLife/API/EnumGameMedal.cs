namespace SecondLife.API
{
    /// <summary>
    /// 比赛奖牌
    /// The medal of a contest, in the order of the places: champion first.
    /// </summary>
    public enum EnumGameMedal
    {
        None,
        Champion,
        Silver,
        Copper,
    }
}
