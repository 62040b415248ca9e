namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 赛车等级
    /// The car's class: a car enters the races of its own tier and the tier below; the top class
    /// (HighCarMatchWorld) enters the world races too while the racer is among the world's first 12.
    /// </summary>
    public enum RacingCarLevel
    {
        Di,
        Mid,
        HighCarMatchWorld,
    }
}
