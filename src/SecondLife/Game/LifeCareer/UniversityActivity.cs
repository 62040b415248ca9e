using System.Collections.Generic;
using SecondLife.Game.LifeEvent;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 大学活动
    /// A campus event a university student can join: its name, what it is, and what joining it does to the student.
    /// </summary>
    public class UniversityActivity
    {
        public string Name;

        public string Description;

        public List<LifeResult> ActivityRewards = new List<LifeResult>();
    }
}
