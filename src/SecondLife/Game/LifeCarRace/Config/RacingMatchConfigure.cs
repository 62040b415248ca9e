using System.Collections.Generic;

namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 赛事
    /// A race of the calendar: its name, city and tier, the laps, the tracks, and what the places bring (the first,
    /// second and third, then one entry for every place after).
    /// </summary>
    public class RacingMatchConfigure
    {
        public string GUID;

        public string MatchName;

        public string MatchPlace;

        public EnumRacingMatchLevel RacingMatchLevel;

        public int CircleCount;

        public List<string> RaceMaps = new List<string>();

        public List<RacingMatchRankResult> RankResults = new List<RacingMatchRankResult>();

        /// <summary>What the place (1 first) brings; null for a place after the third when the race sets nothing for it.</summary>
        public RacingMatchRankResult GetRankResult(int rank)
        {
            int index = rank <= 3 ? rank - 1 : 3;
            return index >= 0 && index < RankResults.Count ? RankResults[index] : null;
        }
    }
}
