using UnityEngine;

namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 车手合约配置
    /// The contract the team offers a racer of a standing: its name and years, the salary's range and cap, the yearly
    /// team budget, and the breach payment in years of salary.
    /// </summary>
    public class CarRaceContractConfig
    {
        public EnumRacingScoreLevel RacingScoreLevel;

        public string ContractName;

        public int Years;

        public Vector2Int Salary;

        public int SalaryMax;

        public int RaceBudget;

        public int RescindYears;
    }
}
