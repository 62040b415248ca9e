using System.Collections.Generic;
using System.Linq;
using SecondLife.Game.LifePet;
using SecondLife.Helper;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 宠物表
    /// The species of pets and their breeds (Data/PetDatabase.json).
    /// </summary>
    public class PetDatabase
    {
        public List<PetSpecies> Tables = new List<PetSpecies>();

        public PetSpecies FindSpecies(string speciesId)
        {
            return Tables.Find(o => o.GUID == speciesId);
        }

        public PetBreed FindPetBreed(string speciesId, string breedId)
        {
            return FindSpecies(speciesId)?.PetBreeds.Find(o => o.GUID == breedId);
        }

        /// <summary>The names of the species and of the breed.</summary>
        public (string, string) GetSpeciesBreedName(string speciesId, string breedId)
        {
            return (FindSpecies(speciesId)?.Name, FindPetBreed(speciesId, breedId)?.Name);
        }

        /// <summary>This year's price of sterilizing each breed, by the breed's GUID.</summary>
        public Dictionary<string, int> GetSterilizePrice()
        {
            return Tables.SelectMany(o => o.PetBreeds).ToDictionary(o => o.GUID, o => o.SterilizePriceRange.RandomInRange(true));
        }
    }
}
