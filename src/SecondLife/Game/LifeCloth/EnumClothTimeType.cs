namespace SecondLife.Game.LifeCloth
{
    /// <summary>
    /// 服装上架类型
    /// How an outfit is on sale this year: the everyday range (None and Skirt are not shown in the shop's list), the
    /// year's hot trend, the one in the newspaper's advert, a new arrival, or on discount (Other).
    /// </summary>
    public enum EnumClothTimeType
    {
        None,
        HotTrend,
        NewsPaper,
        SecondHandAppliance,
        Other,
        Skirt,
    }
}
