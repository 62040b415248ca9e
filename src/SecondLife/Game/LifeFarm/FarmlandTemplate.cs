using System.Collections.Generic;
using SecondLife.Data.LifeCity;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 地块模板
    /// A kind of plot of the city table's farmland (Data/CityDatabase.json): the regions that have it, its kind, its
    /// yearly rent, its acres and fertility when offered, and how its fertility moves each year it is sown.
    /// </summary>
    public class FarmlandTemplate
    {
        public string GUID;

        public AssetReferenceSprite Icon;

        public EnumFarmlandType FarmlandType;

        public List<EnumRegion> Regions = new List<EnumRegion>();

        public Vector2Int PriceRange;

        public Vector2Int AcresRange;

        public Vector2Int FertilePowerRange;

        public Vector2Int FertilePowerChangeRange;
    }
}
