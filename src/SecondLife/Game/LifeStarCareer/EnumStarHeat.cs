namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 热度等级
    /// How well known a star is, from unknown up; the level follows the heat (StarCoreValue.StarHeatLv).
    /// </summary>
    public enum EnumStarHeat
    {
        Unknown,
        HeatZero,
        HeatOne,
        HeathTwo,
        HeatThree,
        HeatFour,
        HeatFive,
        HeatSix,
    }
}
