namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 作物生长类型
    /// How a crop grows: once to one harvest, or as a perennial that yields a harvest each year until it is worn out.
    /// </summary>
    public enum CropsGrowType
    {
        NormalOneYears,
        ManyYears,
    }
}
