namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 农场名气加成
    /// A bonus the farm's fame gives, in percent (PlantPrice and Curing ask for the cost factor of sowing and of care).
    /// </summary>
    public enum EnumFarmFameResult
    {
        None,
        SoldPriceBuff,
        SoldPriceCostBuff,
        PlantCostBuff,
        HealthyCareCostBuff,
        ProvideSpecialSeedProbability,
        RentLandCostBuff,
        PlantPrice,
        Curing,
    }
}
