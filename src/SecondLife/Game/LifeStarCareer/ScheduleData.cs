using SecondLife.Game.LifeDatabase;
using UnityEngine;
using UnityEngine.U2D;

namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 日程记录
    /// What the star's schedule of the year came to: the place landed on, what was chosen there and what came of it.
    /// </summary>
    public class ScheduleData
    {
        public EnumSchedulePlace Place;

        public string FirstContent;

        public string SecondContent;

        /// <summary>The picture of the place, from the star career's atlas.</summary>
        public Sprite GetSceneSp()
        {
            return DatabaseSet.GetAsset<SpriteAtlas>("StarCareer").GetSprite("Schedule_" + Place);
        }
    }
}
