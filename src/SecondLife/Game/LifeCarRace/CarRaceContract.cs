using SecondLife.Data;

namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 车手合约
    /// A racer's contract with the team: its name and years (all and left), the yearly salary and its cap, the team
    /// budget of the year and the budget it is renewed to each year, and what breaking it costs.
    /// </summary>
    public class CarRaceContract
    {
        public string ContractName;

        public int TotalYears;

        public int SurplusYears;

        public OnIntChanged Salary;

        public OnIntChanged RaceBudget;

        public int BaseBudget;

        public int RescindPayment;
    }
}
