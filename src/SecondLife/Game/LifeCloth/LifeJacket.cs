using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCloth
{
    /// <summary>
    /// 上衣
    /// The jacket of an outfit, whose icon stands for the whole outfit.
    /// </summary>
    public class LifeJacket : LifeClothBase
    {
        public AssetReferenceSprite VersionIcon;
    }
}
