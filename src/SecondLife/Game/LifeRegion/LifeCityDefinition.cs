using System.Collections.Generic;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data.LifeCity;

namespace SecondLife.Game.LifeRegion
{
    /// <summary>
    /// 城市定义
    /// A city of the city table: its name, the region it lies in, its level and the activities it offers.
    /// </summary>
    public class LifeCityDefinition
    {
        public string Name;

        public EnumRegion Region;

        /// <summary>The name without the word for a city.</summary>
        public string ShortName => Name.TrimEnd('市');

        /// <summary>The level of the list the city stands in (CityDatabase).</summary>
        [JsonIgnore]
        public EnumCityLevel Level;

        public List<EnumActivitiesType> AviliableActivities = new List<EnumActivitiesType>();
    }
}
