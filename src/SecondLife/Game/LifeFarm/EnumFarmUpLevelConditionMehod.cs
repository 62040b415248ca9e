namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 农场升级条件
    /// What a farm level-up asks for; the farm's statistics (Life.CropsStatistics) count each by crop name.
    /// </summary>
    public enum EnumFarmUpLevelConditionMehod
    {
        None,
        TotalSellCountByCropsCode,
        TotalPlantCountByCrop,
        TotalHarvestCountByCrop,
        TotalHealthCareCountByCrop,
        TotalRentLandCount,
        TotalBuySeedCount,
        FarmFameLv,
        SuccessOrderCount,
        TotalSellCount,
        FarmBuyLand,
        FarmBuySpecialCrops,
        FarmCropsHeal,
        FarmCropsOutFruits,
        FarmCropsSow,
        XiaoMaiOrder,
    }
}
