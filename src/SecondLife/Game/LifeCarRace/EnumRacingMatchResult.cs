namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 赛事奖惩
    /// What a place in a race brings: the points (Victory) and the money (Failure: prize money for the first three,
    /// a fine, when negative, for the last places).
    /// </summary>
    public enum EnumRacingMatchResult
    {
        Victory,
        Failure,
    }
}
