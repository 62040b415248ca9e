using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 荣誉
    /// An honour of the year: its name and the picture of its certificate.
    /// </summary>
    public class LifeReward
    {
        public string Name;

        public AssetReferenceSprite BackGround;
    }
}
