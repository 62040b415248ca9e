using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 超级大脑事件
    /// The player left the super brain show after question QuestionIndex (0-based) with Bonus.
    /// </summary>
    public class EventSuperBrain : IEvent
    {
        public int AggregateID { get; set; }

        public int Bonus { get; set; }

        public int QuestionIndex { get; set; }

        public void FillData(int bonus, int questionIndex)
        {
            Bonus = bonus;
            QuestionIndex = questionIndex;
        }
    }
}
