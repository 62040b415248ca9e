namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 农场名气等级
    /// The farm's fame: none, then bronze, silver and gold star.
    /// </summary>
    public enum EnumFameLevel
    {
        None,
        Level1,
        Level2,
        Level3,
    }
}
