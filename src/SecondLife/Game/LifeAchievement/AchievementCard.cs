using System.Collections.Generic;
using CatLib;
using SecondLife.Data.AchievementTask;

namespace SecondLife.Game.LifeAchievement
{
    /// <summary>
    /// 成就卡
    /// An achievement of a set: what it counts (how many times its judge has happened, over all lives) and the count
    /// each level asks, the first level first.
    /// </summary>
    public class AchievementCard
    {
        public string Name;

        /// <summary>What is counted, with {0} for the count a level asks ("购买{0}次商品").</summary>
        public string TargetFormat;

        public EnumTaskJudge Judge;

        public List<int> LevelTargets = new List<int>();

        private int Progress => App.Make<AchivementTaskCenter>().GetProgress(Judge);

        /// <summary>The levels reached: how many of the level counts the progress has got to.</summary>
        public int GetCurCardLevel()
        {
            int progress = Progress;
            return LevelTargets.FindAll(o => progress >= o).Count;
        }

        /// <summary>The next level's goal and the progress toward it ("3/10"); at the top level, that it is reached and the progress.</summary>
        public (string, string) GetNextLvTargetDesc()
        {
            int level = GetCurCardLevel();
            if (level >= LevelTargets.Count)
            {
                return ("已达到最高等级", Progress.ToString());
            }
            int target = LevelTargets[level];
            return (string.Format(TargetFormat, target), $"{Progress}/{target}");
        }
    }
}
