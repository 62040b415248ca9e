using System.Collections.Generic;

namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 赛事记录
    /// The races of the year, the races run before, and the best total time and lap of each race of the calendar, in
    /// milliseconds.
    /// </summary>
    public class CarRaceMatchData
    {
        public List<CarRaceMatch> YearsMatch = new List<CarRaceMatch>();

        public List<CarRaceMatch> CarRaceMatchHis = new List<CarRaceMatch>();

        public Dictionary<string, int> RaceMatchTotalTime = new Dictionary<string, int>();

        public Dictionary<string, int> RaceMatchCircleTime = new Dictionary<string, int>();

        /// <summary>Keeps the time of the race when it is the best yet.</summary>
        public static void KeepBest(Dictionary<string, int> times, string guid, int milliseconds)
        {
            if (!times.TryGetValue(guid, out int best) || milliseconds < best)
            {
                times[guid] = milliseconds;
            }
        }
    }
}
