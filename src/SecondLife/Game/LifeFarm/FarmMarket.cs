using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SecondLife.Game.LifeCropsOrder;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 农产品市场
    /// The farming year of a life: each crop's prices (last year, this year, next year's forecast, the base price and
    /// the cost of sowing an acre), the crops and kinds the market guide says will rise, the weather, the village
    /// stalls of this year and the next, the crop orders of the negotiation hall, the co-op's seeds, the plots each
    /// town offers for rent, and the farm's statistics. It moves once a year.
    /// </summary>
    public class FarmMarket
    {
        /// <summary>The places of a crop's price list.</summary>
        public const int LastYear = 0, ThisYear = 1, NextYearPrice = 2, BasePrice = 3, PlantCost = 4;

        /// <summary>How far an influenced crop or kind rises next year, as a factor.</summary>
        private const float InfluenceMin = 1.2f, InfluenceMax = 1.5f;

        [JsonProperty]
        public Dictionary<string, List<float>> CropsPriceTrend { get; private set; } = new Dictionary<string, List<float>>();

        [JsonProperty]
        public List<string> InfluenceCropsName { get; private set; } = new List<string>();

        [JsonProperty]
        public List<EnumCropsType> InfluenceCropsTypeName { get; private set; } = new List<EnumCropsType>();

        [JsonProperty]
        public int WeatherIndex { get; private set; }

        [JsonProperty]
        public List<VillageStallsData> ThisVillageStalls { get; private set; } = new List<VillageStallsData>();

        [JsonProperty]
        public List<VillageStallsData> NextYearVillageStalls { get; private set; } = new List<VillageStallsData>();

        [JsonProperty]
        public List<CropsOrderData> YearsCropsOrderData { get; private set; } = new List<CropsOrderData>();

        [JsonProperty]
        public List<CropsSeedData> YearsCropsSeed { get; private set; } = new List<CropsSeedData>();

        /// <summary>The plots each town (by name) offers for rent this year.</summary>
        [JsonProperty]
        public Dictionary<string, List<FarmLandYearsData>> YearsRentFarmLands { get; private set; } = new Dictionary<string, List<FarmLandYearsData>>();

        /// <summary>The farm's statistics: per condition, the count of each crop (or of each kind of deed).</summary>
        [JsonProperty]
        public Dictionary<EnumFarmUpLevelConditionMehod, Dictionary<string, int>> CropsStatistics { get; private set; } =
            new Dictionary<EnumFarmUpLevelConditionMehod, Dictionary<string, int>>();

        /// <summary>The farming year a life starts with.</summary>
        public static FarmMarket Create(FarmingSeriesDatabase table, IFixedRandom random)
        {
            var market = new FarmMarket();
            foreach (var crops in table.Crops)
            {
                float price = crops.BasePrice * random.Range(1 - crops.PriceFloat, 1 + crops.PriceFloat);
                market.CropsPriceTrend[crops.Name] = new List<float> { price, price, price, crops.BasePrice, crops.PlantCost };
            }
            market.NextYearVillageStalls = RollStalls(table, random);
            market.NextYear(table, random);
            return market;
        }

        /// <summary>The weather of this year.</summary>
        public Weather GetWeather(FarmingSeriesDatabase table)
        {
            return table.Weathers[WeatherIndex];
        }

        /// <summary>Counts a deed of the farm under the condition: amount more for the key (a crop's name).</summary>
        public void AddStatistics(EnumFarmUpLevelConditionMehod condition, string key, int amount)
        {
            if (!CropsStatistics.TryGetValue(condition, out var counts))
            {
                CropsStatistics[condition] = counts = new Dictionary<string, int>();
            }
            counts.TryGetValue(key, out int count);
            counts[key] = count + amount;
        }

        /// <summary>The count of all keys under the condition.</summary>
        public int GetStatistics(EnumFarmUpLevelConditionMehod condition)
        {
            return CropsStatistics.TryGetValue(condition, out var counts) ? counts.Values.Sum() : 0;
        }

        /// <summary>The counts that follow the farm as it stands: its fame level and the acres of each plot it holds.</summary>
        public void RefreshStatistics(HoldFarmData farm)
        {
            CropsStatistics[EnumFarmUpLevelConditionMehod.FarmFameLv] = new Dictionary<string, int> { { nameof(farm.FameLevel), (int)farm.FameLevel } };
            CropsStatistics[EnumFarmUpLevelConditionMehod.FarmBuyLand] = farm.HoldFarmLandDatas.GroupBy(land => land.Name).ToDictionary(g => g.Key, g => g.Sum(land => land.Acres));
        }

        /// <summary>
        /// The turn of the year: this year's prices become last year's and the forecast this year's, a new forecast
        /// is rolled (raised for the crops and kinds the guide names); the weather, the co-op's seeds and the plots
        /// for rent are rolled again, next year's stalls come and the ones after are rolled.
        /// </summary>
        public void NextYear(FarmingSeriesDatabase table, IFixedRandom random)
        {
            RefreshSeasonAndWeather(table, random);
            RefreshOrders(table, random);
        }

        /// <summary>The prices, the weather, the stalls, the seeds and the plots of a new year.</summary>
        public void RefreshSeasonAndWeather(FarmingSeriesDatabase table, IFixedRandom random)
        {
            ChangeCropPrice(table, random);
            RefreshWeather(table, random);
            RefreshStalls(table, random);
            YearsCropsSeed = table.Crops.GetRandomSpecificNumElement(random.Range(3, 4, true), random).Select(CropsSeedData.Create).ToList();
            YearsRentFarmLands.Clear();
        }

        /// <summary>The prices move on a year: the crops and the kind the guide names are drawn, and a new forecast is rolled.</summary>
        public void ChangeCropPrice(FarmingSeriesDatabase table, IFixedRandom random)
        {
            InfluenceCropsName = table.Crops.Select(crops => crops.Name).ToList().GetRandomSpecificNumElement(random.Range(1, 3, true), random);
            var kinds = table.Crops.Select(crops => crops.cropsType).Distinct().ToList();
            InfluenceCropsTypeName = kinds.GetRandomSpecificNumElement(1, random);
            foreach (var crops in table.Crops)
            {
                var trend = CropsPriceTrend[crops.Name];
                trend[LastYear] = trend[ThisYear];
                trend[ThisYear] = trend[NextYearPrice];
                float next = trend[ThisYear] * random.Range(1 - crops.PriceFloat, 1 + crops.PriceFloat);
                if (InfluenceCropsName.Contains(crops.Name) || InfluenceCropsTypeName.Contains(crops.cropsType))
                {
                    next *= random.Range(InfluenceMin, InfluenceMax);
                }
                trend[NextYearPrice] = Math.Clamp(next, crops.BasePrice * 0.5f, crops.BasePrice * 2f);
            }
        }

        /// <summary>The weather of the year is drawn.</summary>
        public void RefreshWeather(FarmingSeriesDatabase table, IFixedRandom random)
        {
            WeatherIndex = random.Range(0, table.Weathers.Count);
        }

        /// <summary>Next year's stalls come, and the ones after are rolled.</summary>
        public void RefreshStalls(FarmingSeriesDatabase table, IFixedRandom random)
        {
            ThisVillageStalls = NextYearVillageStalls;
            NextYearVillageStalls = RollStalls(table, random);
        }

        /// <summary>The negotiation hall's offers of a new year: three orders of the table.</summary>
        public void RefreshOrders(FarmingSeriesDatabase table, IFixedRandom random)
        {
            YearsCropsOrderData = table.Orders.GetRandomSpecificNumElement(Math.Min(3, table.Orders.Count), random)
                .Select(order => JsonConvert.DeserializeObject<CropsOrderData>(JsonConvert.SerializeObject(order))).ToList();
        }

        /// <summary>Two or three stalls of the table, each selling a few lots of its kind's crops and a seed.</summary>
        private static List<VillageStallsData> RollStalls(FarmingSeriesDatabase table, IFixedRandom random)
        {
            var stalls = new List<VillageStallsData>();
            foreach (var row in table.Stalls.GetRandomSpecificNumElement(Math.Min(random.Range(2, 3, true), table.Stalls.Count), random))
            {
                var stall = new VillageStallsData { Name = row.Name, VillageStallType = row.VillageStallType, AcquisitionNames = new List<string>(row.AcquisitionNames) };
                var crops = table.Crops.Where(c => c.cropsType == row.VillageStallType).ToList();
                foreach (var c in crops)
                {
                    stall.HoldCropsHarves.Add(new CropsHarvestData
                    {
                        GUID = c.GUID, Name = c.Name, CropsType = c.cropsType, HarvestCount = random.Range(20, 100, true), TimeOut = c.TimeOut,
                    });
                }
                if (crops.Count > 0)
                {
                    stall.HoldCropsSeeds.Add(CropsSeedData.Create(crops.GetRandomElement(random)));
                }
                stalls.Add(stall);
            }
            return stalls;
        }
    }
}
