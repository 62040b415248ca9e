using System.Collections.Generic;
using SecondLife.Data.LifeCity;
using SecondLife.Game.LifeAssets;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 房产表
    /// The developers and their homes (Data/RealEstateDatabase.json).
    /// </summary>
    public class RealEstateDatabase
    {
        public List<RealEstateDevelopers> RealEstateDeveloperses = new List<RealEstateDevelopers>();

        /// <summary>The developer's homes for sale in the city of the region.</summary>
        public List<RealEstate> GetRealEstate(string developerName, EnumRegion region, string cityName)
        {
            var developer = RealEstateDeveloperses.Find(o => o.Name == developerName);
            return developer == null ? new List<RealEstate>() : developer.RealEstates.FindAll(o => o.IsInCity(region, cityName));
        }

        /// <summary>The developer's home of the GUID, or null and why.</summary>
        public (RealEstate, string) FindRealEstate(string guid, string developerName)
        {
            var developer = RealEstateDeveloperses.Find(o => o.Name == developerName);
            if (developer == null)
            {
                return (null, "No developer " + developerName);
            }
            var realEstate = developer.RealEstates.Find(o => o.GUID == guid);
            return realEstate == null ? (null, developerName + " has no home " + guid) : (realEstate, string.Empty);
        }
    }
}
