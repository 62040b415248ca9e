using System.Collections.Generic;
using System.Linq;
using SecondLife.Helper;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物玩具表
    /// The toys for pets (Data/PetInteractionDatabase.json).
    /// </summary>
    public class PetInteractionDatabase
    {
        public List<PetInteraction> Tables = new List<PetInteraction>();

        /// <summary>The toys on sale for the species that are not among those held.</summary>
        public List<PetInteraction> GetAvaliableInteractItems(string speciesGuid, string breedGuid, List<string> holdGuids)
        {
            return Tables.FindAll(o => o.SuitableSpecies.Contains(speciesGuid) && !holdGuids.Contains(o.GUID));
        }

        public PetInteraction FindPetInteraction(string guid)
        {
            return Tables.Find(o => o.GUID == guid);
        }

        /// <summary>This year's price of each toy, by its GUID.</summary>
        public Dictionary<string, int> GetInteractItemPrice()
        {
            return Tables.ToDictionary(o => o.GUID, o => o.PriceRange.RandomInRange(true));
        }
    }
}
