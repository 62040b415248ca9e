using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物服饰
    /// A dress for pets: the species it suits, its price range; wearing it pleases the pet.
    /// </summary>
    public class PetDressUp
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public Vector2Int PriceRange;

        public List<string> SuitableSpecies = new List<string>();

    }
}
