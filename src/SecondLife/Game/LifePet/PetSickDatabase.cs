using System.Collections.Generic;
using System.Linq;
using SecondLife.Helper;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物疾病表
    /// The illnesses of pets (Data/PetSickDatabase.json).
    /// </summary>
    public class PetSickDatabase
    {
        public List<PetSick> Tables = new List<PetSick>();

        public PetSick FindSick(string guid)
        {
            return Tables.Find(o => o.GUID == guid);
        }

        /// <summary>This year's price of curing each illness, by its GUID.</summary>
        public Dictionary<string, int> GetSickCurePrice()
        {
            return Tables.ToDictionary(o => o.GUID, o => o.PriceRange.RandomInRange(true));
        }
    }
}
