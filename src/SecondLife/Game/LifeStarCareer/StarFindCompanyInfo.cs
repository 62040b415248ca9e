using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 娱乐公司招聘
    /// An entertainment company that the talent market offers a star contract with: its GUID, name, logo, whether it
    /// is a big one (a big one weighs the applicant), and the yearly salary of each contract level.
    /// </summary>
    public class StarFindCompanyInfo
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public bool IsBigCompany;

        /// <summary>The yearly salary of a contract, the trainee's first, then the normal, key and first-line artist's.</summary>
        public long[] Salaries = new long[0];

        public string GetCompanyGUID()
        {
            return GUID;
        }

        public AssetReferenceSprite GetIcon()
        {
            return Icon;
        }

        /// <summary>The yearly salary of the contract level.</summary>
        public long GetSalary(EnumContractLv contractLv)
        {
            return Salaries[(int)contractLv - (int)EnumContractLv.Trainee];
        }
    }
}
