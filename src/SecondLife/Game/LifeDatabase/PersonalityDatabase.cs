using System.Collections.Generic;
using System.Linq;
using CatLib;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 性格数据库
    /// The personalities people can have (table Data/PersonalityDatabase.json).
    /// </summary>
    public class PersonalityDatabase
    {
        public List<Personality> Personalities = new List<Personality>();

        /// <summary>
        /// The names of count different personalities drawn at random, leaving out those whose ID is in exceptIds (the
        /// special ones that strangers do not get).
        /// </summary>
        public List<string> GetRandomPersonality(int count, List<int> exceptIds)
        {
            var random = App.Make<IFixedRandom>();
            var pool = Personalities.Where(p => !exceptIds.Contains(p.ID)).Select(p => p.Name).ToList();
            var result = new List<string>();
            while (result.Count < count && pool.Count > 0)
            {
                var index = random.Range(0, pool.Count);
                result.Add(pool[index]);
                pool.RemoveAt(index);
            }
            return result;
        }

        /// <summary>一种性格</summary>
        public class Personality
        {
            public int ID;

            public string Name;
        }
    }
}
