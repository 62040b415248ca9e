using System.Collections.Generic;
using System.Linq;
using SecondLife.Data;
using SecondLife.Game.LifeCropsOrder;
using SecondLife.Game.LifeFarm;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 农场系列表
    /// The farming table (Data/FarmingSeriesDatabase.json): the farm's levels and what each level-up asks, the crops
    /// each kind of plot takes at each level, the crops, the fame levels, the weathers, the village stalls, the crop
    /// orders and the names of kinds, disasters and units. The seeds the co-op sells this year are the life's
    /// (Life.FarmMarket) and read through here.
    /// </summary>
    public class FarmingSeriesDatabase
    {
        public List<FarmTable> FarmDatabase = new List<FarmTable>();

        public List<CropsTemplate> CropsTemplateDatabase = new List<CropsTemplate>();

        public List<Crops> Crops = new List<Crops>();

        public List<FarmFameLevel> FameLevels = new List<FarmFameLevel>();

        public List<Weather> Weathers = new List<Weather>();

        public List<VillageStallsData> Stalls = new List<VillageStallsData>();

        public List<CropsOrderData> Orders = new List<CropsOrderData>();

        public Dictionary<EnumCropsType, string> CropsTypeNames = new Dictionary<EnumCropsType, string>();

        public Dictionary<EnumCropsType, string> CropsUnits = new Dictionary<EnumCropsType, string>();

        public Dictionary<EnumDisasterType, string> DisasterNames = new Dictionary<EnumDisasterType, string>();

        public Dictionary<EnumFarmlandType, string> FarmlandTypeNames = new Dictionary<EnumFarmlandType, string>();

        public Crops GetCropsDataByName(string name)
        {
            return Crops.Find(crops => crops.Name == name);
        }

        public Crops GetCropsDataByGuidAndName(string guid, string name)
        {
            return Crops.Find(crops => crops.GUID == guid && crops.Name == name);
        }

        public Crops GetCropsDataByGuidAndType(string guid, EnumCropsType cropsType)
        {
            return Crops.Find(crops => crops.GUID == guid && crops.cropsType == cropsType);
        }

        /// <summary>The unit a crop of the kind is counted in (斤, 棵 …).</summary>
        public string GetCropsUnit(EnumCropsType cropsType)
        {
            return CropsUnits[cropsType];
        }

        /// <summary>The kind's name; withTitle puts "类型:" before it.</summary>
        public string GetEnumCropsTypeName(EnumCropsType cropsType, bool withTitle = false)
        {
            return (withTitle ? "类型:" : string.Empty) + CropsTypeNames[cropsType];
        }

        /// <summary>The atlas sprite of the kind, as the stalls show it.</summary>
        public string GetEnumCropsTypeIcon(EnumCropsType cropsType)
        {
            return "icon_Guidance" + cropsType;
        }

        public string GetEnumDisasterTypeName(EnumDisasterType disasterType)
        {
            return DisasterNames[disasterType];
        }

        public string GetFarmLandTypeName(EnumFarmlandType farmlandType)
        {
            return FarmlandTypeNames[farmlandType];
        }

        public FarmFameLevel GetFarmFameLevel(EnumFameLevel fameLevel)
        {
            return FameLevels.Find(level => level.FameLevel == fameLevel);
        }

        public string GetFameLevelName(EnumFameLevel fameLevel)
        {
            return GetFarmFameLevel(fameLevel).Name;
        }

        /// <summary>The row of the level above the self player's farm, whose fee and conditions the level-up asks; at the top level a row that asks nothing.</summary>
        public Farm GetLevelFarmData()
        {
            return GetLevelFarmDataByLevel(LifePlayer.SelfPlayer.HoldFarmData.Level + 1) ?? new Farm();
        }

        public Farm GetLevelFarmDataByLevel(int level)
        {
            return FarmDatabase[0].Farms.Find(farm => farm.Level == level);
        }

        /// <summary>The seeds the co-op sells this year.</summary>
        public List<CropsSeedData> GetYearsCropsSeed()
        {
            return Life.CurrentLife.FarmMarket.YearsCropsSeed;
        }

        /// <summary>The seed was bought: the co-op sells no more of it this year.</summary>
        public void SetYearsRentFarmLandData(CropsSeedData seed)
        {
            Life.CurrentLife.FarmMarket.YearsCropsSeed.RemoveAll(s => s.GUID == seed.GUID && s.Name == seed.Name);
            Life.CurrentLife.SaveFarm();
        }

        /// <summary>A line about the crop; value, when given, is the number the line shows in place of the crop's own.</summary>
        public string GetCropsDes(EnumCropsDes cropsDes, Crops crops, int value = int.MinValue)
        {
            string unit = GetCropsUnit(crops.cropsType);
            switch (cropsDes)
            {
                case EnumCropsDes.Price:
                case EnumCropsDes.OriginalPrice:
                case EnumCropsDes.Sell:
                    float price = value != int.MinValue ? value : Life.CurrentLife.CropsPriceTrend[crops.Name][1];
                    return $"售价:{Mathf.RoundToInt(price)}元/{unit}";
                case EnumCropsDes.Rate:
                    return $"价格浮动:±{Mathf.RoundToInt(crops.PriceFloat * 100)}%";
                case EnumCropsDes.Yield:
                case EnumCropsDes.Output:
                case EnumCropsDes.Production:
                    return $"亩产:{(value != int.MinValue ? value : crops.YieldPerAcre)}{unit}";
                case EnumCropsDes.Time:
                case EnumCropsDes.Age:
                    return $"生长期:{crops.cropsGrowYears}年";
                case EnumCropsDes.Quality:
                case EnumCropsDes.PrimeVlue:
                    return $"品质:{crops.Quality}";
                case EnumCropsDes.Season:
                case EnumCropsDes.ImportClimate:
                    return $"播种季节:{crops.Season}";
                case EnumCropsDes.ImportSoil:
                case EnumCropsDes.FarmingLand:
                    return "适宜土地:" + string.Join("、", crops.specialPlantingCondition.enumFarmlands.Select(GetFarmLandTypeName));
                case EnumCropsDes.Fertility:
                    return $"收获保存:{crops.TimeOut + 1}年";
                case EnumCropsDes.SeedAndHarvest:
                    return crops.cropsGrowType == CropsGrowType.ManyYears
                        ? $"一次种植可收获{crops.manyYearsCropsConfigure.harvestCount}次"
                        : "一次种植收获一次";
                case EnumCropsDes.Separatable:
                case EnumCropsDes.SeedsNotHarvest:
                    return "种子可分多块地播种";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 农场等级表
        /// The farm's levels.
        /// </summary>
        public class FarmTable
        {
            public List<Farm> Farms = new List<Farm>();
        }

        /// <summary>
        /// 农场等级
        /// A farm level: its name and picture, the acres it may hold, and the fee and conditions of the level-up that
        /// reaches it.
        /// </summary>
        public class Farm
        {
            public int Level;

            public string Name;

            public AssetReferenceSprite Icon;

            public int InclueAcresMax;

            public int UpLevelFee;

            public List<LevelCondition> Conditions = new List<LevelCondition>();
        }

        /// <summary>
        /// 升级条件
        /// A condition of a level-up: the statistic and the value it must reach.
        /// </summary>
        public class LevelCondition
        {
            public EnumFarmUpLevelConditionMehod Condition;

            public int TargetValue;
        }

        /// <summary>
        /// 名气等级
        /// A fame level: its name, the experience to reach the next, and the bonuses it gives in percent.
        /// </summary>
        public class FarmFameLevel
        {
            public EnumFameLevel FameLevel;

            public string Name;

            public int ExpNeed;

            public Dictionary<EnumFarmFameResult, int> Results = new Dictionary<EnumFarmFameResult, int>();
        }

        /// <summary>
        /// 作物种植模板
        /// The crops each kind of plot takes.
        /// </summary>
        public class CropsTemplate
        {
            public List<LandOwnCrops> LandOwnCrops = new List<LandOwnCrops>();
        }

        /// <summary>
        /// 地块作物
        /// The crops a kind of plot takes, by the farm's fame and level.
        /// </summary>
        public class LandOwnCrops
        {
            public EnumFarmlandType farmlandType;

            public List<LandLevelLimit> landLevelLimits = new List<LandLevelLimit>();
        }

        /// <summary>
        /// 地块等级限制
        /// The crops open to a farm of this fame and level.
        /// </summary>
        public class LandLevelLimit
        {
            public EnumFameLevel farmFameLevel;

            public int farmlandLevel;

            public List<CropsNameAndPercentage> cropsNamaAndPercentage = new List<CropsNameAndPercentage>();
        }

        /// <summary>
        /// 作物名与比例
        /// A crop of a plot's list and its share.
        /// </summary>
        public class CropsNameAndPercentage
        {
            public string name;

            public int percentage;
        }
    }
}
