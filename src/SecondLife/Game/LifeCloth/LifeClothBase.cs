using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCloth
{
    /// <summary>
    /// 服装部件
    /// One part (jacket, trousers or shoes) of an outfit of a model (ModelIndex) in one version: for each component of
    /// the part ("yifu", "kuzi", "wazi", "xiezi", decorations …) the textures of its variants and their icons.
    /// </summary>
    public class LifeClothBase
    {
        public int ModelIndex;

        public int Version;

        public Dictionary<string, List<AssetReferenceTexture2D>> ClothTextures = new Dictionary<string, List<AssetReferenceTexture2D>>();

        public Dictionary<string, List<AssetReferenceTexture2D>> ClothIconTextures = new Dictionary<string, List<AssetReferenceTexture2D>>();
    }
}
