using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeAssets
{
    /// <summary>
    /// 房地产开发商
    /// A developer and the homes it sells.
    /// </summary>
    public class RealEstateDevelopers
    {
        public string Name;

        public AssetReferenceSprite Icon;

        public string Introduction;

        public List<RealEstate> RealEstates = new List<RealEstate>();
    }
}
