using System.Collections.Generic;
using System.Linq;
using SecondLife.Helper;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物食物表
    /// The foods for pets (Data/PetFoodDatabase.json).
    /// </summary>
    public class PetFoodDatabase
    {
        public List<PetFood> Tables = new List<PetFood>();

        /// <summary>The foods the species eats (a breed eats what its species eats).</summary>
        public List<PetFood> GetAvaliableFoods(string speciesGuid, string breedGuid)
        {
            return Tables.FindAll(o => o.SuitableSpecies.Contains(speciesGuid));
        }

        /// <summary>This year's price of each food, by its GUID.</summary>
        public Dictionary<string, int> GetFoodPrice()
        {
            return Tables.ToDictionary(o => o.GUID, o => o.PriceRange.RandomInRange(true));
        }
    }
}
