using System.Collections.Generic;
using System.Linq;

namespace SecondLife.Game.LifeTrophy
{
    /// <summary>
    /// 奖杯数据库
    /// The trophies a finished life can win (table Data/TrophyDatabase.json).
    /// </summary>
    public class TrophyDatabase
    {
        /// <summary>The trophies a tombstone shows at most.</summary>
        public const int ShownTrophies = 5;

        public List<Trophy> Trophies = new List<Trophy>();

        /// <summary>The finest trophies of the table, as many as a tombstone shows: what a tombstone shows while the game is debugged.</summary>
        public List<Trophy> GetTestData()
        {
            return Trophies.OrderBy(t => t.Rank).Take(ShownTrophies).ToList();
        }
    }
}
