using UnityEngine;

namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 农场地块
    /// A plot the farm holds: its template (GUID), its name and the farmer's own name for it (ModuleName), its kind,
    /// acres and fertility, the rent of this year and the years still free of rent, its disasters and its crop.
    /// </summary>
    public class FarmLandData
    {
        public string GUID;

        public string Name;

        public string ModuleName;

        public EnumFarmlandType FarmlandType;

        public int Acres;

        /// <summary>The acres under the crop.</summary>
        public int PlantAcres;

        public int Fertile;

        public Vector2Int PriceRange;

        public Vector2Int FertilePowerChangeRange;

        public int ThisYearRent;

        public int RentFreeYears;

        public EnumFarmLandState FarmLandState = EnumFarmLandState.Normal;

        /// <summary>This year's disaster, and the one that stays until it is dealt with.</summary>
        public EnumDisasterType Disaster = EnumDisasterType.None;

        public EnumDisasterType LongDisaster = EnumDisasterType.None;

        public CropsPlantingData Crop = new CropsPlantingData();
    }
}
