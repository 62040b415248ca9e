using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 职业经验事件
    /// The comprehension of the player's job grew by Exp.
    /// </summary>
    public class EventCareerExp : IEvent
    {
        public int AggregateID { get; set; }

        public int Exp { get; set; }

        public void FillData(int exp)
        {
            Exp = exp;
        }
    }
}
