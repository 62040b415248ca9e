namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 作物种子
    /// A seed on sale or held: the crop it grows, its price, the acres it still sows and the years it still keeps.
    /// </summary>
    public class CropsSeedData
    {
        public string GUID;

        public string Name;

        public EnumCropsType CropsType;

        public CropsGrowType cropsGrowType;

        public int CropsGrowYears;

        public int HarvestCount;

        public int Durable;

        public int CropsPrice;

        public int SeedUseCount;

        public int TimeOutSeed;

        /// <summary>The seed of the crop, as the crop's table row sells it.</summary>
        public static CropsSeedData Create(Crops crops)
        {
            return new CropsSeedData
            {
                GUID = crops.GUID,
                Name = crops.Name,
                CropsType = crops.cropsType,
                cropsGrowType = crops.cropsGrowType,
                CropsGrowYears = crops.cropsGrowYears,
                HarvestCount = crops.manyYearsCropsConfigure.harvestCount,
                Durable = crops.manyYearsCropsConfigure.durable,
                CropsPrice = crops.SeedPrice,
                SeedUseCount = crops.SeedUseCount,
                TimeOutSeed = crops.SeedTimeOut,
            };
        }
    }
}
