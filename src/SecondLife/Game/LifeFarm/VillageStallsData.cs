using System.Collections.Generic;

namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 集市摊位
    /// A stall of the village market for a year: its kind, the crops it buys, and the crops and seeds it sells.
    /// </summary>
    public class VillageStallsData
    {
        public string Name;

        public EnumCropsType VillageStallType;

        public List<string> AcquisitionNames = new List<string>();

        public List<CropsHarvestData> HoldCropsHarves = new List<CropsHarvestData>();

        public List<CropsSeedData> HoldCropsSeeds = new List<CropsSeedData>();
    }
}
