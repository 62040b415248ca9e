using SecondLife.Game.LifeItem;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeAssets
{
    /// <summary>
    /// 资产
    /// A home or a car that a developer or a car producer sells: its name, picture, description and price.
    /// </summary>
    public class LifeAsset
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public string Desc;

        public ItemPrice Price;
    }
}
