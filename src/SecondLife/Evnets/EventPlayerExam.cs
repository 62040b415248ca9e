using SecondLife.API;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 考试事件
    /// A player sat the exam and got these scores, one a subject.
    /// </summary>
    public class EventPlayerExam : IEvent
    {
        public int AggregateID { get; set; }

        public EnumExam Exam { get; set; }

        public int[] Scores { get; set; }

        public void FillData(EnumExam exam, int[] scores)
        {
            Exam = exam;
            Scores = scores;
        }
    }
}
