using System.Collections.Generic;

namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 种植中的作物
    /// The crop of a plot: how it was sown, its state, the years until it is ripe, a perennial's durability and the
    /// harvests it still gives, and the lots ripe on the field.
    /// </summary>
    public class CropsPlantingData
    {
        public string GUID;

        public string Name;

        public EnumCropsType CropsType;

        public EnumPlantingType PlantingType;

        public EnumPlantSate PlantState = EnumPlantSate.Unknown;

        public CropsGrowType cropsGrowType;

        public int CropsGrowYears;

        public int HarvestCount;

        public int Durable;

        /// <summary>Whether the perennial was cared for this year.</summary>
        public bool CuredThisYear;

        public List<CropsHarvestData> CropsHarvestDatas = new List<CropsHarvestData>();

        /// <summary>A growing perennial that has lost durability may be cared for once a year.</summary>
        public bool CanCuring => cropsGrowType == CropsGrowType.ManyYears && !CuredThisYear
                                 && (PlantState == EnumPlantSate.Planted || PlantState == EnumPlantSate.CanHarvest);
    }
}
