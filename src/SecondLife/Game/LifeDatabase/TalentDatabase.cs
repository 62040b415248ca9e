using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.Game.LifeTalent;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 天赋数据库
    /// The talents (table Data/TalentDatabase.json): the star bodies and the omens that can be drawn, the
    /// constellations they form, the price of a draw in each pool and how many draws make a new talent sure.
    /// </summary>
    public class TalentDatabase
    {
        public List<BigTalentConfig> BigTalentConfigs = new List<BigTalentConfig>();

        public List<SmallTalentConfig> SmallTalentConfigs = new List<SmallTalentConfig>();

        public List<TalentSuit> TalentSuits = new List<TalentSuit>();

        public long StarBodyPrice;

        public long PreditPrice;

        /// <summary>Every this many draws of a pool, the draw gives a talent not held yet (while there is one).</summary>
        public int MustDrawTimes;

        /// <summary>The talents of the star-body pool, or of the omen pool.</summary>
        public IEnumerable<BaseTalentConfig> GetPool(bool starBody)
        {
            return starBody ? BigTalentConfigs.Cast<BaseTalentConfig>() : SmallTalentConfigs;
        }

        public BaseTalentConfig GetBaseTalentConfig(bool isBigTalent, string guid)
        {
            return GetPool(isBigTalent).FirstOrDefault(c => c.GUID == guid);
        }

        /// <summary>True while the pool holds a talent that a draw can still give or raise.</summary>
        public bool CheckLeftTalent(bool starBody)
        {
            var center = App.Make<TalentCenter>();
            return GetPool(starBody).Any(c => center.GetTalentLv(c.GUID) < c.MaxLv);
        }

        /// <summary>True while the pool holds a talent not held yet.</summary>
        public bool CheckMustLeftTalent(bool starBody)
        {
            var center = App.Make<TalentCenter>();
            return GetPool(starBody).Any(c => center.GetTalentLv(c.GUID) == 0);
        }

        /// <summary>
        /// The constellations the equipped talents form (those of unlocked slots only, when checkUnlock), each with
        /// its level: 1 for two of its talents equipped, 2 for three ...
        /// </summary>
        public Dictionary<TalentSuit, int> ChenckActivateTalentSuit(bool checkUnlock)
        {
            var loaded = App.Make<TalentCenter>().GetLoadedTalents(checkUnlock).Values.Select(t => t.TalentGuid).ToList();
            var result = new Dictionary<TalentSuit, int>();
            foreach (var suit in TalentSuits)
            {
                int count = suit.TalentGuids.Count(loaded.Contains);
                if (count >= 2)
                {
                    result[suit] = System.Math.Min(count - 1, suit.SuitEffects.Count);
                }
            }
            return result;
        }
    }
}
