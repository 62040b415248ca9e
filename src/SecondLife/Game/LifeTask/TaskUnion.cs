using CatLib;
using SecondLife.Data.AchievementTask;

namespace SecondLife.Game.LifeTask
{
    /// <summary>
    /// 任务
    /// A task: do what Judge counts Need times for DiamondAward diamonds. Desc takes the need as {0}.
    /// </summary>
    public class TaskUnion
    {
        public int ID;

        public string Name;

        public string Desc;

        public EnumTaskJudge Judge;

        public int Need;

        public int DiamondAward;

        public string GetDesc()
        {
            return string.Format(Desc, Need);
        }

        /// <summary>How far the task has come, as done/need.</summary>
        public string GetProgressDesc()
        {
            int progress = App.Make<AchivementTaskCenter>().GetTaskProgress(this);
            return $"{System.Math.Min(progress, Need)}/{Need}";
        }
    }
}
