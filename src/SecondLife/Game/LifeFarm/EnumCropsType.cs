namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 作物类型
    /// The kind of a crop: grain, vegetables, fruit, flowers (the cash crops) and medicinal herbs (the local specialties); Null stands for every kind.
    /// </summary>
    public enum EnumCropsType
    {
        Null,
        Grain,
        Vegetable,
        Fruit,
        Flower,
        Medicine,
    }
}
