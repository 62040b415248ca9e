namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 赛事状态
    /// Where a race the racer signed up for stands: open to be run in its city (Opening is the other name the
    /// destination screens use), or finished.
    /// </summary>
    public enum EnumCarRaceMatchState
    {
        Open,
        Finish,
        Opening = Open,
    }
}
