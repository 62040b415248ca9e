using System.Collections.Generic;
using SecondLife.Game.LifeAchievement;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 成就表
    /// The achievement sets of the collection book (Data/AchievementDatabase.json), each with its cards.
    /// </summary>
    public class AchievementDatabase
    {
        public List<AchievementUnion> Tables = new List<AchievementUnion>();
    }
}
