using System;

namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 比赛结果
    /// How a race ended for the racer: the place (1 first), whether the car was given up, whether it was run by
    /// itself (auto race, no times), the durability left, the repairs on the way, and the times.
    /// </summary>
    public class RaceEndMsg
    {
        public int Rank;

        public bool IsGiveUp;

        public bool AutoGame;

        public float CurHp;

        public int RelifeTimes;

        public TimeSpan? FastestCircleTime;

        public TimeSpan? TotalTime;
    }
}
