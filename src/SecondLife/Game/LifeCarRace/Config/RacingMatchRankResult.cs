using System.Collections.Generic;

namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 名次奖惩
    /// What a place in a race brings: points and money.
    /// </summary>
    public class RacingMatchRankResult
    {
        public List<RacingMatchReward> racingMatchRewards = new List<RacingMatchReward>();

        /// <summary>The amount of the kind (0 for none).</summary>
        public int GetValue(EnumRacingMatchResult result)
        {
            return racingMatchRewards.Find(reward => reward.RacingMatchResult == result)?.Value.x ?? 0;
        }
    }
}
