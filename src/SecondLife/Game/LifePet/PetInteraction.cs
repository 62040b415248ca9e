using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物玩具
    /// A toy to play with a pet: the species it suits, its price range, how many games it lasts and what a game does.
    /// </summary>
    public class PetInteraction
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public Vector2Int PriceRange;

        public List<string> SuitableSpecies = new List<string>();

        public int Durability;

        public int FavorChange;

        public int MoodChange;

        public string Anim;
    }
}
