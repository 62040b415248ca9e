using System.Collections.Generic;
using CatLib;
using SecondLife.Game.LifeCareer;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 公司福利表
    /// The benefits companies offer (Data/CompanyBenefitsDatabase.json).
    /// </summary>
    public class CompanyBenefitsDatabase
    {
        public List<CompanyBenefit> Tables = new List<CompanyBenefit>();

        /// <summary>count benefits at random that the company offers (a big one all), none of those in exceptList.</summary>
        public List<CompanyBenefit> GetCompanyBenefits(int count, bool isBigCompany, List<string> exceptList = null)
        {
            var random = App.Make<IFixedRandom>();
            var pool = Tables.FindAll(benefit => (isBigCompany || !benefit.BigCompanyOnly) && (exceptList == null || !exceptList.Contains(benefit.GUID)));
            var benefits = new List<CompanyBenefit>();
            while (benefits.Count < count && pool.Count > 0)
            {
                var benefit = pool[random.Range(0, pool.Count)];
                pool.Remove(benefit);
                benefits.Add(new CompanyBenefit { GUID = benefit.GUID, Title = benefit.Title, Results = benefit.Results, BigCompanyOnly = benefit.BigCompanyOnly });
            }
            return benefits;
        }
    }
}
