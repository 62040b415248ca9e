namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 赛车能力
    /// An ability of the car that research raises: speed and durability of the body, the navigation's cost and
    /// duration, the spray's cooling and duration.
    /// </summary>
    public enum RacingCarAbility
    {
        Speed,
        Dur,
        NavigationCost,
        NavigationUrray,
        SprayCool,
        SprayDurTime,
    }
}
