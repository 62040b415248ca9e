using System.Collections.Generic;
using SecondLife.Game.LifeEvent;

namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 车队资源
    /// A resource the team may offer in a year: its texts, its chance of success in percent, and what it brings to
    /// the racer (Results) and to the racing career (RaceResults).
    /// </summary>
    public class RacingCompanyResourceTemplate
    {
        public string GUID;

        public string Name;

        public string Desc;

        public string FailDesc;

        public int SuccessRate;

        public List<LifeResult> Results = new List<LifeResult>();

        public List<RaceResult> RaceResults = new List<RaceResult>();
    }
}
