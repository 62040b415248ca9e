using SecondLife.Game.LifeStarCareer;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 艺人合约
    /// A star's contract with a company: the company, the level, the yearly salary and the company's standing
    /// requirement (none when met).
    /// </summary>
    public class StarCareer
    {
        public string CompanyName;

        public EnumContractLv ContractLv;

        public long Salary;

        public CompanyReq CompanyReq;
    }
}
