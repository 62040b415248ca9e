using System.Collections.Generic;
using System.Linq;
using SecondLife.Helper;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物疫苗表
    /// The vaccines for pets (Data/PetVaccineDatabase.json).
    /// </summary>
    public class PetVaccineDatabase
    {
        public List<PetVaccine> Tables = new List<PetVaccine>();

        /// <summary>The vaccines of the species (by its name) that the pet has not had.</summary>
        public List<PetVaccine> GetAvaliableVaccines(List<string> hadGuids, string speciesCategory)
        {
            return Tables.FindAll(o => o.SpeciesCategory == speciesCategory && !hadGuids.Contains(o.GUID));
        }

        public PetVaccine FindVaccine(string guid)
        {
            return Tables.Find(o => o.GUID == guid);
        }

        /// <summary>This year's price of each vaccine, by its GUID.</summary>
        public Dictionary<string, int> GetVaccinePrice()
        {
            return Tables.ToDictionary(o => o.GUID, o => o.PriceRange.RandomInRange(true));
        }
    }
}
