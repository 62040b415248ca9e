using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 作物
    /// A crop of the farming table (Data/FarmingSeriesDatabase.json): its kind and growth, its price and the cost of
    /// sowing an acre, its yield per acre, how long a harvest keeps, its seed, and the plots it may be sown on.
    /// </summary>
    public class Crops
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public EnumCropsType cropsType;

        public CropsGrowType cropsGrowType;

        /// <summary>The years from sowing to the first harvest.</summary>
        public int cropsGrowYears;

        public ManyYearsCropsConfigure manyYearsCropsConfigure = new ManyYearsCropsConfigure();

        public SpecialPlantingCondition specialPlantingCondition = new SpecialPlantingCondition();

        /// <summary>The price of a unit when the life starts, and how far it may move in a year, as a fraction.</summary>
        public float BasePrice;

        public float PriceFloat;

        /// <summary>What sowing an acre costs.</summary>
        public float PlantCost;

        /// <summary>The units an acre yields.</summary>
        public int YieldPerAcre;

        /// <summary>The years a harvest keeps before it spoils.</summary>
        public int TimeOut;

        public string Season;

        public string Quality;

        /// <summary>The seed: its price, the acres it sows and the years it keeps.</summary>
        public int SeedPrice;

        public int SeedUseCount;

        public int SeedTimeOut;

        /// <summary>
        /// 多年生作物配置
        /// A perennial's durability when sown, the harvests it gives, and what a year's care costs an acre.
        /// </summary>
        public class ManyYearsCropsConfigure
        {
            public int durable;

            public int harvestCount;

            public int conservationCost;
        }

        /// <summary>
        /// 特殊种植条件
        /// The kinds of plot a seed of the crop may be sown on.
        /// </summary>
        public class SpecialPlantingCondition
        {
            public List<EnumFarmlandType> enumFarmlands = new List<EnumFarmlandType>();
        }
    }
}
