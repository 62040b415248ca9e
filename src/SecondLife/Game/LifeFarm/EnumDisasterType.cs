namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 灾害类型
    /// A plot's disaster: pests stay until treated; drought and flood cut this year's yield; a rot spoils the crop and shuts the plot for the year.
    /// </summary>
    public enum EnumDisasterType
    {
        None,
        Pest,
        Drought,
        Flood,
        Rotten,
    }
}
