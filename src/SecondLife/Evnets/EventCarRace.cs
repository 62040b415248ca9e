using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 赛车事业事件
    /// A racer's career changed (Reason: a contract, a race, a repair, a research …): the points, salary, team budget,
    /// the car's durability and the cash after it.
    /// </summary>
    public class EventCarRace : IEvent
    {
        public int AggregateID { get; set; }

        public string Reason { get; set; }

        public int Integral { get; set; }

        public int Salary { get; set; }

        public int RaceBudget { get; set; }

        public int CarHp { get; set; }

        public long Money { get; set; }

        public void FillData(string reason, int integral, int salary, int raceBudget, int carHp, long money)
        {
            Reason = reason;
            Integral = integral;
            Salary = salary;
            RaceBudget = raceBudget;
            CarHp = carHp;
            Money = money;
        }
    }
}
