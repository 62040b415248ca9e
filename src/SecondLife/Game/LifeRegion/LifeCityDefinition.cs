using System.Collections.Generic;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data.LifeCity;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeRegion
{
    /// <summary>
    /// 城市定义
    /// A city of the city table: its name, the region it lies in, its picture, its level and the activities it offers.
    /// </summary>
    public class LifeCityDefinition
    {
        public string Name;

        public EnumRegion Region;

        /// <summary>The picture of the city's sights.</summary>
        public AssetReferenceSprite Icon;

        /// <summary>The level of the list the city stands in (CityDatabase).</summary>
        [JsonIgnore]
        public EnumCityLevel Level;

        public List<EnumActivitiesType> AviliableActivities = new List<EnumActivitiesType>();
    }
}
