using Newtonsoft.Json;
using SecondLife.Data.LifeCity;
using SecondLife.Game.LifeDatabase;
using UnityEngine.AddressableAssets;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Data
{
    /// <summary>
    /// 地区
    /// A place a player lives in, was born in or is registered in (户籍): a city of the city table and the region
    /// it lies in.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AreaData
    {
        [JsonConstructor]
        public AreaData(EnumRegion region, string cityName)
        {
            Region = region;
            CityName = cityName;
        }

        [JsonProperty]
        public EnumRegion Region { get; private set; }

        [JsonProperty]
        public string CityName { get; private set; }

        /// <summary>The picture of the city's sights (CityDatabase); null for a city the table lacks.</summary>
        public AssetReferenceSprite CurrentScenicAreass => DatabaseSet.GetDatabase<CityDatabase>().FindCityDefinitionByName(CityName)?.Icon;

        /// <summary>The region and the city, as the place is named to the player (东部沿海·上海).</summary>
        public string FullAreaName => string.Format(CoreMain.Loc.GS("[AreaData.FullAreaNameFormat]"), CoreMain.Loc.GS("[EnumRegion." + Region + "]"), CityName);
    }
}
