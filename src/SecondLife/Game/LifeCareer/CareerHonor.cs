using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 职业荣誉
    /// An honour a career gives at the turn of a year to whoever did the year's work thing well and has at least
    /// MinComprehension comprehension of the career.
    /// </summary>
    public class CareerHonor
    {
        public string Name;

        public AssetReferenceSprite BackGround;

        public int MinComprehension;
    }
}
