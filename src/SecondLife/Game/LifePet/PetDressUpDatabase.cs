using System.Collections.Generic;
using System.Linq;
using SecondLife.Helper;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物服饰表
    /// The dresses for pets (Data/PetDressUpDatabase.json).
    /// </summary>
    public class PetDressUpDatabase
    {
        public List<PetDressUp> Tables = new List<PetDressUp>();

        /// <summary>The dresses on sale for the species that are not among those held.</summary>
        public List<PetDressUp> GetAvaliableDressUps(string speciesGuid, string breedGuid, List<string> holdGuids)
        {
            return Tables.FindAll(o => o.SuitableSpecies.Contains(speciesGuid) && !holdGuids.Contains(o.GUID));
        }

        public PetDressUp FindDressUp(string guid)
        {
            return Tables.Find(o => o.GUID == guid);
        }

        /// <summary>This year's price of each dress, by its GUID.</summary>
        public Dictionary<string, int> GetDressUpItemPrice()
        {
            return Tables.ToDictionary(o => o.GUID, o => o.PriceRange.RandomInRange(true));
        }
    }
}
