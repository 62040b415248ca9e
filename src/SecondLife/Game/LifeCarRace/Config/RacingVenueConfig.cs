using UnityEngine;

namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 赛车场配置
    /// The race track's prices and what watching does (ranges, both ends included), the chance in percent that the
    /// team recruits in a year, and the karting race.
    /// </summary>
    public class RacingVenueConfig
    {
        public Vector2Int WatchRaceFee;

        public Vector2Int WatchRaceMood;

        public Vector2Int PlayKartingFee;

        public int FleetRecruitRate;

        public string KartingName;

        public int KartingCircleCount;

        public string KartingMap;
    }
}
