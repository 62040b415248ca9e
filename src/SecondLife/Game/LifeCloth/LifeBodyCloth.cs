using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCloth
{
    /// <summary>
    /// 连体服装
    /// A one-piece outfit (worn over the whole body, ClothData.ModelIndex negative) in one version: its icon and the icons
    /// of its variants.
    /// </summary>
    public class LifeBodyCloth
    {
        public int Version;

        public AssetReferenceSprite VersionIcon;

        public List<AssetReferenceTexture2D> ClothIconTextures = new List<AssetReferenceTexture2D>();
    }
}
