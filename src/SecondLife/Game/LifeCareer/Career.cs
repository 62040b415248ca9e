using System.Collections.Generic;
using SecondLife.API;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 职业
    /// A career of the career table, its jobs ranked from the lowest (a job's Id is its place in Jobs), the
    /// companies that offer it, the major it asks of a graduate, the things done at work and the honours it gives.
    /// </summary>
    public class Career
    {
        public string GUID;

        public string Name;

        public EnumCareerType CareerType;

        /// <summary>The major a graduate hired by major should have; empty for any.</summary>
        public string RequireMajor;

        public List<string> CompanyNames = new List<string>();

        public List<Job> Jobs = new List<Job>();

        public List<CareerThing> Things = new List<CareerThing>();

        public List<CareerHonor> Honors = new List<CareerHonor>();

        /// <summary>The work clothes of the career for a woman and for a man.</summary>
        public AssetReferenceGameObject CareerCloth;

        public AssetReferenceGameObject CareerMaleCloth;
    }
}
