using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SecondLife.Game.LifeCareer;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 城市大公司表
    /// The big companies (Data/CityCompanyDatabase.json): each of a city, with its logo and the careers it hires for.
    /// </summary>
    public class CityCompanyDatabase
    {
        public List<CityCompany> Tables = new List<CityCompany>();

        /// <summary>The big company of this name; null for none.</summary>
        public CityCompany FindCompany(string name)
        {
            return Tables.Find(company => company.Name == name);
        }

        public class CityCompany
        {
            public string Name;

            public string CityName;

            public AssetReferenceSprite Icon;

            public List<string> CareerIds = new List<string>();

            [JsonIgnore]
            public List<Career> Careers => CareerIds.Select(DatabaseSet.GetDatabase<CareerDatabase>().FindCareer).ToList();
        }
    }
}
