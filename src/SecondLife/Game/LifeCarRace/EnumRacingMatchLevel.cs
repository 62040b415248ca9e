namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 赛事级别
    /// The tier of a race, from the low (Di) to the world races.
    /// </summary>
    public enum EnumRacingMatchLevel
    {
        Di,
        Mid,
        High,
        World,
    }
}
