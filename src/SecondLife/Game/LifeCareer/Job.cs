using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 职位
    /// A job of a career: its rank in the career (Id), its name and icon, and the major it asks for (none for any).
    /// </summary>
    public class Job
    {
        public int Id;

        public string Name;

        public string Major;

        public AssetReferenceSprite Icon;
    }
}
