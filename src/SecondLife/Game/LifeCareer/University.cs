using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Data.LifeCity;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 大学
    /// A university of the university table: its GUID, name and emblem, its tier, whether it is a junior college, where
    /// it stands (region and city), the range its yearly admission score is drawn from, and its majors.
    /// </summary>
    public class University
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public EnumUniversityLevel Level;

        public bool IsJuniorCollege;

        public EnumRegion Region;

        public string City;

        /// <summary>The lowest and highest admission score (x to y) a year's cut-off is drawn from.</summary>
        public Vector2Int RequiredScore;

        public List<Major> SchoolMajors = new List<Major>();
    }
}
