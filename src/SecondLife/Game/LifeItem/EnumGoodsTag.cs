namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 商品喜好类型
    /// The kinds of things a person has a liking for (a person's Preferences are kept by these); 无 for no kind.
    /// </summary>
    public enum EnumGoodsTag
    {
        无,
        减压,
        消遣,
        甜品,
        VehiclePreferences,
    }
}
