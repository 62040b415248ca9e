using System.Collections.Generic;
using System.Linq;
using SecondLife.Helper;

namespace SecondLife.Game.LifeDream
{
    /// <summary>
    /// 奇异梦境数据库
    /// The dream lands and their items (table Data/StrangeDreamDatabase.json).
    /// </summary>
    public class StrangeDreamDatabase
    {
        public List<StrangeDreamland> StrangeDreamlands = new List<StrangeDreamland>();

        /// <summary>count lands drawn at random, each once.</summary>
        public List<StrangeDreamland> GetDreamlands(int count)
        {
            return StrangeDreamlands.GetRandomSpecificNumElement(count);
        }

        /// <summary>The items of every land but this one.</summary>
        public List<StrangeDreamLots> GetOtherAllDreamLots(StrangeDreamland land)
        {
            return StrangeDreamlands.Where(l => l != land).SelectMany(l => l.DreamLots).ToList();
        }

        /// <summary>The land the item belongs to.</summary>
        public StrangeDreamland FindDreamLand(StrangeDreamLots lot)
        {
            return StrangeDreamlands.Find(l => l.DreamLots.Exists(d => d.GUID == lot.GUID));
        }
    }
}
