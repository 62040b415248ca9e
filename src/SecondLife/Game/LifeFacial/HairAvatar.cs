using System.Collections.Generic;
using SecondLife.API;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeFacial
{
    /// <summary>
    /// 发型
    /// A hairstyle of a life stage for one gender: its icon, and its colours (a texture each, with an icon of the colour).
    /// </summary>
    public class HairAvatar
    {
        public EnumGender Gender;

        public AssetReferenceSprite HairIcon;

        public List<AssetReferenceTexture2D> HairTextures = new List<AssetReferenceTexture2D>();

        public List<AssetReferenceSprite> HairColorIcon = new List<AssetReferenceSprite>();
    }
}
