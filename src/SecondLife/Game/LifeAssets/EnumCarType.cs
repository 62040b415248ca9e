namespace SecondLife.Game.LifeAssets
{
    /// <summary>
    /// 汽车类型
    /// The kind of a car; its text is "[EnumCarType.Name]" in the localization table.
    /// </summary>
    public enum EnumCarType
    {
        Sedan,
        Suv,
        Sports,
        Electric,
    }
}
