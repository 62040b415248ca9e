using System.Collections.Generic;

namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 本年车队资源
    /// The resources the team offers the racer this year; one may be chosen, and whether it succeeded.
    /// </summary>
    public class YearCarRaceResData
    {
        public string ChooseGuid;

        public bool isSuccess;

        public List<ResArrange> ResArranges = new List<ResArrange>();

        /// <summary>An offer: the resource of the team's table, its texts and its chance of success in percent.</summary>
        public class ResArrange
        {
            public string Guid;

            public string Name;

            public string Desc;

            public string FailDesc;

            public int SuccessRate;
        }
    }
}
