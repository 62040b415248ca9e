using System.Collections.Generic;
using SecondLife.Data.LifeCity;
using UnityEngine;

namespace SecondLife.Game.LifeAssets
{
    /// <summary>
    /// 房产
    /// A home of a developer: its kind, floor space (m²), rooms (bedrooms, living rooms, bathrooms), rooms for pets,
    /// the scenic spots near it and the most it may come to be worth (MaxPriceLower..MaxPriceUper). A unique home
    /// (IsOnlyOne) stands in the cities of Citys and is sold once; another is built in every city of its Regions
    /// (all regions when none are named).
    /// </summary>
    public class RealEstate : LifeAsset
    {
        public string RealEstateType;

        public Vector2Int SquareMeter;

        public Vector3Int BrLrBa;

        public Vector2Int PetExtraRoomNum;

        public List<string> ScenicAreas = new List<string>();

        public bool IsOnlyOne;

        public List<string> Citys = new List<string>();

        public List<EnumRegion> Regions = new List<EnumRegion>();

        public int MaxPriceLower;

        public int MaxPriceUper;

        /// <summary>True when the home is for sale in this city of this region.</summary>
        public bool IsInCity(EnumRegion region, string cityName)
        {
            return IsOnlyOne ? Citys.Contains(cityName) : Regions.Count == 0 || Regions.Contains(region);
        }
    }
}
