using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Game.LifeRegion;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 城市表
    /// The cities of the game, one list per level: villages, cities, big cities and metropolises
    /// (Data/CityDatabase.json). A city's level is the list it stands in.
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
