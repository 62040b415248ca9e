using System.Collections.Generic;
using System.Linq;
using SecondLife.Helper;
using static SecondLife.Data.LifePlayer;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物美容表
    /// The grooming offered to each species and its projects (Data/PetGroomingDatabase.json).
    /// </summary>
    public class PetGroomingDatabase
    {
        public List<PetGrooming> Tables = new List<PetGrooming>();

        /// <summary>The grooming offered to the pet's species; null when there is none.</summary>
        public PetGrooming GetAvaliableGrooming(PetData pet)
        {
            return Tables.Find(o => o.SuitableSpecies.Contains(pet.SpeciesId));
        }

        /// <summary>This year's base price of each project, by its GUID.</summary>
        public Dictionary<string, int> GetProjectPrice()
        {
            return Tables.SelectMany(o => o.PetGroomingProjects).ToDictionary(o => o.GUID, o => o.PriceRange.RandomInRange(true));
        }
    }
}
