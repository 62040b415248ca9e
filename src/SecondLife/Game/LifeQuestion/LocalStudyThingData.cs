using System.Collections.Generic;

namespace SecondLife.Game.LifeQuestion
{
    /// <summary>
    /// 本年学习事情记录
    /// The study cards offered this year, kept in the year's "StudyCanDoThingsLoaded" behaviour: their IDs, the one
    /// chosen (-1 before a choice) and whether it succeeded.
    /// </summary>
    public class LocalStudyThingData
    {
        public List<int> Things = new List<int>();

        public int ChooseIndex;

        public bool Result;
    }
}
