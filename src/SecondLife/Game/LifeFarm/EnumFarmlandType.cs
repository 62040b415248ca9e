namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 土地类型
    /// The kind of a plot of farmland, which decides the crops it takes.
    /// </summary>
    public enum EnumFarmlandType
    {
        Plain,
        Paddy,
        Hill,
    }
}
