using SecondLife.API;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 荣誉
    /// An honour of the year (三好学生, 数学之星 …): its name and the picture of its certificate, and what earns it: a
    /// score of at least MinScore in the subject (in every school subject for AllSubjects).
    /// </summary>
    public class LifeReward
    {
        public string Name;

        public AssetReferenceSprite BackGround;

        public EnumSubject Subject;

        public int MinScore;
    }
}
