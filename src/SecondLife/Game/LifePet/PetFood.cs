using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物食物
    /// A food for pets: the species it suits, its price range (0 for the free one) and what eating it does to the pet.
    /// </summary>
    public class PetFood
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public Vector2Int PriceRange;

        public List<string> SuitableSpecies = new List<string>();

        public int FavorChange;

        public int MoodChange;

        public int HealthChange;

        public string Anim;
    }
}
