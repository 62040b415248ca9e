using System;
using System.Collections.Generic;
using SecondLife.Data;
using SecondLife.Game.LifeCropsOrder;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 持有农场
    /// A player's farm: whether it is open (and was ever built), its name, level and town, the acres it may hold, the
    /// fee of its level, its fame (experience, level and the bonuses in percent), its plots and its crop order.
    /// </summary>
    public class HoldFarmData
    {
        public bool IsUnlockFarm;

        public bool BuildBefore;

        public string Name;

        public int Level;

        public AreaData FarmArea;

        /// <summary>The acres the farm may hold.</summary>
        public int UnitMuLimit;

        /// <summary>The fee of the level the farm stands at (what its level-up cost).</summary>
        public int UpCost;

        public int Exp;

        public EnumFameLevel FameLevel = EnumFameLevel.None;

        public Dictionary<EnumFarmFameResult, int> FarmFameResults = new Dictionary<EnumFarmFameResult, int>();

        public List<FarmLandData> HoldFarmLandDatas = new List<FarmLandData>();

        public CropsOrderData HoldOrderData;

        /// <summary>
        /// What the farm's fame makes of a price: for a cost (PlantPrice, Curing, RentLandCostBuff) the factor left
        /// after the discount, for a bonus (SoldPriceBuff) the factor with it, e.g. a 10 percent discount gives 0.9.
        /// </summary>
        public float GetFarmFameResult(EnumFarmFameResult result)
        {
            switch (result)
            {
                case EnumFarmFameResult.PlantPrice:
                    return 1 - Percent(EnumFarmFameResult.PlantCostBuff);
                case EnumFarmFameResult.Curing:
                    return 1 - Percent(EnumFarmFameResult.HealthyCareCostBuff);
                case EnumFarmFameResult.RentLandCostBuff:
                    return 1 - Percent(EnumFarmFameResult.RentLandCostBuff);
                default:
                    return 1 + Percent(result);
            }
        }

        /// <summary>The highest fertility a plot reaches, and what a fallow year gives back.</summary>
        private const int FertileMax = 50, FallowFertile = 5;

        /// <summary>The chance in percent of each disaster on a plot in a year.</summary>
        private const int PestChance = 8, DroughtChance = 6, FloodChance = 4, RottenChance = 2;

        /// <summary>
        /// The turn of the year on the farm: plots freeze while the owner's hukou is elsewhere; crops grow and ripen
        /// into lots (the yield of the acres sown, by the weather, the fertility and the disasters), ripe lots left on
        /// the field age and spoil, perennials wear; fertility moves; new disasters strike; the next year's rent is
        /// paid or the plot goes back; the crop order moves on a year, or fails when its delivery was missed.
        /// </summary>
        internal void NextYear(LifePlayer player, FarmingSeriesDatabase table, Weather weather, IFixedRandom random)
        {
            if (!IsUnlockFarm)
            {
                return;
            }
            var freeze = player.HukouArea.CityName != FarmArea.CityName ? EnumFarmLandState.Freeze : EnumFarmLandState.Normal;
            foreach (var land in HoldFarmLandDatas.ToArray())
            {
                land.FarmLandState = freeze;
                if (freeze == EnumFarmLandState.Freeze)
                {
                    continue;
                }
                Grow(land, table.GetCropsDataByName(land.Crop.Name), weather);
                land.Disaster = EnumDisasterType.None;
                bool sown = land.Crop.PlantState != EnumPlantSate.Unknown;
                land.Fertile = Math.Min(FertileMax, land.Fertile + (sown ? land.FertilePowerChangeRange.RandomInRange(true) : FallowFertile));
                land.Crop.CuredThisYear = false;
                int roll = random.Range(0, 100);
                if (roll < PestChance && land.LongDisaster == EnumDisasterType.None)
                {
                    land.LongDisaster = EnumDisasterType.Pest;
                }
                else if (roll >= 100 - RottenChance)
                {
                    land.Disaster = EnumDisasterType.Rotten;
                    if (sown)
                    {
                        land.Crop.PlantState = EnumPlantSate.Bad;
                    }
                }
                else if (roll >= 100 - RottenChance - FloodChance)
                {
                    land.Disaster = EnumDisasterType.Flood;
                }
                else if (roll >= 100 - RottenChance - FloodChance - DroughtChance)
                {
                    land.Disaster = EnumDisasterType.Drought;
                }
                if (land.RentFreeYears > 0 && --land.RentFreeYears > 0)
                {
                    continue;
                }
                land.ThisYearRent = CustomHelper.Round(land.PriceRange.RandomInRange(true) * land.Acres * GetFarmFameResult(EnumFarmFameResult.RentLandCostBuff));
                if (player.Money.Value >= land.ThisYearRent)
                {
                    player.Money.Value -= land.ThisYearRent;
                }
                else
                {
                    HoldFarmLandDatas.Remove(land);
                    Life.CurrentLife.HistoryRecordAdd($"我付不起{land.ModuleName}的年租，地被收回了");
                }
            }
            if (HoldOrderData != null)
            {
                if (HoldOrderData.CropsOrderState == EnumCropsOrderState.Orders)
                {
                    Life.CurrentLife.HistoryRecordAdd($"我没能按时向{HoldOrderData.OrderMasterName}供货，{HoldOrderData.Name}作废，保证金被没收");
                    HoldOrderData = null;
                }
                else if (HoldOrderData.AcceptYears >= HoldOrderData.Years)
                {
                    HoldOrderData = null;
                }
                else
                {
                    HoldOrderData.AcceptYears++;
                    HoldOrderData.CropsOrderState = EnumCropsOrderState.Orders;
                }
            }
        }

        /// <summary>The plot's crop grows a year: it ripens, its ripe lots age, a perennial yields and wears.</summary>
        private static void Grow(FarmLandData land, Crops crops, Weather weather)
        {
            var crop = land.Crop;
            if (crop.PlantState != EnumPlantSate.Planted && crop.PlantState != EnumPlantSate.CanHarvest)
            {
                return;
            }
            foreach (var lot in crop.CropsHarvestDatas)
            {
                lot.Age++;
                lot.TimeOut--;
            }
            crop.CropsHarvestDatas.RemoveAll(lot => lot.TimeOut < 0);
            if (crop.PlantState == EnumPlantSate.CanHarvest && crop.CropsHarvestDatas.Count == 0)
            {
                crop.PlantState = EnumPlantSate.Bad;
                return;
            }
            if (--crop.CropsGrowYears > 0 || (crop.cropsGrowType == CropsGrowType.NormalOneYears && crop.PlantState == EnumPlantSate.CanHarvest))
            {
                return;
            }
            if (crop.cropsGrowType == CropsGrowType.ManyYears)
            {
                if (crop.HarvestCount <= 0 || crop.Durable <= 0)
                {
                    crop.PlantState = EnumPlantSate.Bad;
                    return;
                }
                crop.HarvestCount--;
                crop.Durable -= crops.manyYearsCropsConfigure.durable / Math.Max(1, crops.manyYearsCropsConfigure.harvestCount);
            }
            float rate = weather.YieldRate * (1 + land.Fertile / 100f);
            if (land.LongDisaster == EnumDisasterType.Pest)
            {
                rate *= 0.5f;
            }
            if (land.Disaster == EnumDisasterType.Drought || land.Disaster == EnumDisasterType.Flood)
            {
                rate *= 0.6f;
            }
            crop.CropsHarvestDatas.Add(new CropsHarvestData
            {
                GUID = crop.GUID,
                Name = crop.Name,
                CropsType = crop.CropsType,
                HarvestCount = Math.Max(1, CustomHelper.Round(crops.YieldPerAcre * land.PlantAcres * rate)),
                TimeOut = crops.TimeOut,
            });
            crop.PlantState = EnumPlantSate.CanHarvest;
        }

        private float Percent(EnumFarmFameResult result)
        {
            return FarmFameResults.TryGetValue(result, out int value) ? value / 100f : 0;
        }
    }
}
