using UnityEngine;

namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 奖惩项
    /// One kind of what a place brings and its amount (x).
    /// </summary>
    public class RacingMatchReward
    {
        public EnumRacingMatchResult RacingMatchResult;

        public Vector2Int Value;
    }
}
