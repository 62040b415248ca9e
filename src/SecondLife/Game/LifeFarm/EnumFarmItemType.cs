namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 农场对话条目类型
    /// The look of the farm block in a dialog: the farm, a plot, the crops to sow, a plot to lease, a harvest.
    /// </summary>
    public enum EnumFarmItemType
    {
        Normal,
        Land,
        PlantViewport,
        Lease,
        harvest,
    }
}
