using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 艺术培训项目
    /// A singing or dance class of the family table: the GUID of its training, its name, icon and description, what it
    /// costs a year and for how many years, and how much it raises the art ability (a number drawn from Value, x to y).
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
