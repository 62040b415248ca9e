using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物疾病
    /// An illness a pet of these species can catch: the health it takes each year and what the cure costs.
    /// </summary>
    public class PetSick
    {
        public string GUID;

        public string Name;

        public List<string> SuitableSpecies = new List<string>();

        public Vector2Int PriceRange;

        public int HealthChange;

        /// <summary>The picture of the illness.</summary>
        public AssetReferenceSprite Icon;
    }
}
