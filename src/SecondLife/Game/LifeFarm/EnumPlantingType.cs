namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 种植方式
    /// Whether a crop was sown from the farm's own choice of crops (paid at sowing) or from a held seed.
    /// </summary>
    public enum EnumPlantingType
    {
        Crops,
        Seed,
    }
}
