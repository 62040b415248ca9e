using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 艺术培训班
    /// An art class (singing or dancing) a pupil signs up for: its name, icon and words, its fee, its years, and the
    /// range the art's ability grows by.
    /// </summary>
    public class ArtTrainingItem
    {
        public string TrainGuid;

        public string Name;

        public AssetReferenceSprite Icon;

        public string Describe;

        public long Cost;

        public int NeedYear;

        public Vector2Int Value;
    }
}
