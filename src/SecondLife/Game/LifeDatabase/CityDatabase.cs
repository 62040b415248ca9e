using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.LifeCity;
using SecondLife.Game.LifeFarm;
using SecondLife.Game.LifeRegion;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 城市表
    /// The cities of the game, one list per level: villages, cities, big cities and metropolises
    /// (Data/CityDatabase.json). A city's level is the list it stands in. The farmland: the kinds of plot each region
    /// has and the names plots go by.
    /// </summary>
    public class CityDatabase
    {
        [JsonProperty("Villages")]
        private List<LifeCityDefinition> m_Villages = new List<LifeCityDefinition>();

        [JsonProperty("Cities")]
        private List<LifeCityDefinition> m_Cities = new List<LifeCityDefinition>();

        [JsonProperty("BigCities")]
        private List<LifeCityDefinition> m_BigCities = new List<LifeCityDefinition>();

        [JsonProperty("Metropolis")]
        private List<LifeCityDefinition> m_Metropolis = new List<LifeCityDefinition>();

        [JsonIgnore]
        public List<LifeCityDefinition> Villages => m_Villages;

        [JsonIgnore]
        public List<LifeCityDefinition> Cities => m_Cities;

        [JsonIgnore]
        public List<LifeCityDefinition> BigCities => m_BigCities;

        [JsonIgnore]
        public List<LifeCityDefinition> Metropolis => m_Metropolis;

        /// <summary>The sights to travel to, and the lodgings and ways of getting there a trip chooses among.</summary>
        public List<ScenicArea> ScenicAreass = new List<ScenicArea>();

        public List<TraveAccommodationCost> TraveAccommodationCosts = new List<TraveAccommodationCost>();

        public List<TraveTrafficlCost> TraveTrafficlCosts = new List<TraveTrafficlCost>();

        /// <summary>
        /// The places a station of the city goes to: by train every town but the villages, by coach every place of
        /// the city's region; never the city itself.
        /// </summary>
        public List<LifeCityDefinition> GetAvailableCitiesToGo(LifeCityDefinition from, bool isRailWay)
        {
            var all = m_Villages.Concat(m_Cities).Concat(m_BigCities).Concat(m_Metropolis).Where(o => o.Name != from.Name);
            return (isRailWay ? all.Where(o => o.Level != EnumCityLevel.Village) : all.Where(o => o.Region == from.Region)).ToList();
        }

        /// <summary>The activities switched off for now in every city, whatever the cities offer.</summary>
        public List<EnumActivitiesType> DisabledActivities = new List<EnumActivitiesType>();

        /// <summary>The kinds of plot of the regions, and the names a town's plots go by.</summary>
        public List<FarmlandTemplate> FarmLands = new List<FarmlandTemplate>();

        public List<string> FarmLandNames = new List<string>();

        /// <summary>The plots a town offers for rent in a year.</summary>
        private const int YearsRentFarmLandCount = 3;

        /// <summary>The kind of plot of this template.</summary>
        public FarmlandTemplate GetFarmLandDataByFarmLandData(string guid)
        {
            return FarmLands.Find(land => land.GUID == guid);
        }

        /// <summary>The plot that comes with a farm built in the city: the first kind of its region.</summary>
        public FarmlandTemplate GetBuildRewardFarmLandByCityName(string cityName)
        {
            var region = FindCityDefinitionByName(cityName).Region;
            return FarmLands.Find(land => land.Regions.Contains(region));
        }

        /// <summary>A name for a plot of the self player's town.</summary>
        public string GetFarmLandNameByCityName()
        {
            return LifePlayer.SelfPlayer.CurrentCityName + FarmLandNames.GetRandomElement();
        }

        /// <summary>
        /// The plots the self player's town offers for rent this year, rolled the first time they are asked for: of
        /// the kinds of its region, with their acres, fertility and a year's rent.
        /// </summary>
        public List<FarmLandYearsData> GetYearsRentFarmLandData()
        {
            var player = LifePlayer.SelfPlayer;
            var offers = Life.CurrentLife.FarmMarket.YearsRentFarmLands;
            if (!offers.TryGetValue(player.CurrentCityName, out var lands))
            {
                lands = new List<FarmLandYearsData>();
                var kinds = FarmLands.FindAll(land => land.Regions.Contains(player.CurrentRegion));
                int number = player.HoldFarmData.HoldFarmLandDatas.Count;
                for (int i = 0; i < YearsRentFarmLandCount && kinds.Count > 0; i++)
                {
                    var kind = kinds.GetRandomElement();
                    int acres = kind.AcresRange.RandomInRange(true);
                    lands.Add(new FarmLandYearsData
                    {
                        GUID = kind.GUID,
                        Name = GetFarmLandNameByCityName(),
                        ModuleName = CoreMain.Loc.GS("[FarmMainPanel.LandMoudle]") + (number + i + 1),
                        FarmlandType = kind.FarmlandType,
                        Acres = acres,
                        Fertile = kind.FertilePowerRange.RandomInRange(true),
                        ThisYearRent = CustomHelper.Round(kind.PriceRange.RandomInRange(true) * acres * player.HoldFarmData.GetFarmFameResult(EnumFarmFameResult.RentLandCostBuff)),
                    });
                }
                offers[player.CurrentCityName] = lands;
            }
            return lands;
        }

        /// <summary>The plot was rented: the town offers it no more this year.</summary>
        public void SetYearsRentFarmLandData(FarmLandYearsData data)
        {
            GetYearsRentFarmLandData().Remove(data);
            Life.CurrentLife.SaveFarm();
        }

        /// <summary>The city of this name; null for none.</summary>
        public LifeCityDefinition FindCityDefinitionByName(string name)
        {
            return AllCities().FirstOrDefault(city => city.Name == name);
        }

        /// <summary>A city drawn with the game's random, every city of every level alike.</summary>
        public LifeCityDefinition GetRandomCity()
        {
            var cities = AllCities().ToList();
            return cities[App.Make<IFixedRandom>().Range(0, cities.Count)];
        }

        /// <summary>A city of the region and level drawn at random; of the level anywhere when the region has none, else any city.</summary>
        public LifeCityDefinition FindCity(EnumRegion region, EnumCityLevel level)
        {
            var random = App.Make<IFixedRandom>();
            var cities = AllCities().Where(c => c.Region == region && c.Level == level).ToList();
            if (cities.Count == 0)
            {
                cities = AllCities().Where(c => c.Level == level).ToList();
            }
            return cities.Count > 0 ? cities[random.Range(0, cities.Count)] : GetRandomCity();
        }

        private IEnumerable<LifeCityDefinition> AllCities()
        {
            return m_Villages.Concat(m_Cities).Concat(m_BigCities).Concat(m_Metropolis);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            m_Villages.ForEach(city => city.Level = EnumCityLevel.Village);
            m_Cities.ForEach(city => city.Level = EnumCityLevel.City);
            m_BigCities.ForEach(city => city.Level = EnumCityLevel.BigCity);
            m_Metropolis.ForEach(city => city.Level = EnumCityLevel.Metropolis);
        }
    }
}
