using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 职业事件
    /// A change of a player's working life: the action (Hire, Raise, Promotion, Resign, Thing, Year), the career and
    /// job it leaves the player in (none after resigning), the salary, and the comprehension of the career after it.
    /// </summary>
    public class EventCareer : IEvent
    {
        public int AggregateID { get; set; }

        public string Action { get; set; }

        public string CareerId { get; set; }

        public int JobId { get; set; }

        public long Salary { get; set; }

        public int Comprehension { get; set; }

        public void FillData(string action, string careerId, int jobId, long salary, int comprehension)
        {
            Action = action;
            CareerId = careerId;
            JobId = jobId;
            Salary = salary;
            Comprehension = comprehension;
        }
    }
}
