using System.Collections.Generic;

namespace SecondLife.Game.LifeDeathReview
{
    /// <summary>
    /// 排行信息
    /// A leaderboard as the server answers it, best first: the names on it and, at the same places, their scores.
    /// </summary>
    public class PlayerRankInfo
    {
        public List<string> Name = new List<string>();

        public List<string> Score = new List<string>();
    }
}
