using System.Collections.Generic;
using SecondLife.Game.LifeTask;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 任务数据库
    /// The tasks (table Data/TaskDatabase.json): the special ones, done once; the daily ones, of which DailyTaskCount
    /// are drawn each day; and the diamonds a diamond ad gives.
    /// </summary>
    public class TaskDatabase
    {
        public List<TaskUnion> SpecialTasks = new List<TaskUnion>();

        public List<TaskUnion> DailyTasks = new List<TaskUnion>();

        public int DailyTaskCount;

        public int AdDiamondAward;
    }
}
