namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 种植状态
    /// The state of a plot's crop: nothing planted (Unknown), growing, ready to harvest, or spoilt and to be wiped out.
    /// </summary>
    public enum EnumPlantSate
    {
        Unknown,
        Planted,
        CanHarvest,
        Bad,
    }
}
