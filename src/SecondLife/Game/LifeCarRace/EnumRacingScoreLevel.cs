namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 积分等级
    /// The racer's standing by points, which sets the contract offered and the chance of a raise.
    /// </summary>
    public enum EnumRacingScoreLevel
    {
        Di,
        Mid,
        High,
        World,
    }
}
