using System.Collections.Generic;
using SecondLife.Game.LifeCareer;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 职业表
    /// The careers (Data/CareerDatabase.json), each with its jobs, companies, work things and honours.
    /// </summary>
    public class CareerDatabase
    {
        public List<Career> Tables = new List<Career>();

        /// <summary>The career of this GUID; null for none.</summary>
        public Career FindCareer(string guid)
        {
            return Tables.Find(career => career.GUID == guid);
        }

        /// <summary>The career of this name; null for none.</summary>
        public Career FindCareerByName(string name)
        {
            return Tables.Find(career => career.Name == name);
        }
    }
}
