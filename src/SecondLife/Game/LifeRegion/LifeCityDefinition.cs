using System.Collections.Generic;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data.LifeCity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Wingjoy.Framework.Runtime;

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

        /// <summary>The name without the word for a city.</summary>
        public string ShortName => Name.TrimEnd('市');

        /// <summary>The picture of the city's sights.</summary>
        public AssetReferenceSprite Icon;

        /// <summary>The level of the list the city stands in (CityDatabase).</summary>
        [JsonIgnore]
        public EnumCityLevel Level;

        public List<EnumActivitiesType> AviliableActivities = new List<EnumActivitiesType>();

        /// <summary>Where the city lies: its latitude (x) and longitude (y), in degrees.</summary>
        public Vector2 LatitudeLongitudea;

        /// <summary>The name of the region the city lies in.</summary>
        public string GetCityRegionName()
        {
            return CoreMain.Loc.GS("[EnumRegion." + Region + "]");
        }
    }
}
