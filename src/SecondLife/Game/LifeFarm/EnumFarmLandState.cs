namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 地块状态
    /// A plot is worked normally, or frozen while the owner's hukou is not in the farm's town.
    /// </summary>
    public enum EnumFarmLandState
    {
        Normal,
        Freeze,
    }
}
