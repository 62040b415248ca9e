using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物品种配置
    /// A breed: the ranges its market pets are rolled in, its size, talent, years of life, whether it can breed and
    /// what sterilizing it costs.
    /// </summary>
    public class PetBreed
    {
        public string GUID;

        public string Name;

        public EnumPetSize PetSize;

        public EnumPetCompatibility Compatibility;

        public bool CanPetBreeding;

        public Vector2Int PetMoodLimitRange;

        public Vector2Int PetHealthLimitRange;

        public Vector2Int PetIQLimitRange;

        public Vector2Int PetLooksLimitRange;

        public Vector2Int PriceRange;

        public Vector2Int LifetimeRange;

        public Vector2Int SterilizePriceRange;

        /// <summary>The picture of a pet of this breed that died.</summary>
        public AssetReferenceSprite DeadIcon;
    }
}
