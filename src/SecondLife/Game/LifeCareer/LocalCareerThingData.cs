using System.Collections.Generic;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 本年工作活动记录
    /// The work things the profession screen drew this year for a career (their Ids), the one chosen (-1 for none
    /// yet) and whether it went well; kept as a behaviour of the year.
    /// </summary>
    public class LocalCareerThingData
    {
        public string CareerGuid;

        public List<int> Things = new List<int>();

        public int ChooseIndex;

        public bool Result;
    }
}
