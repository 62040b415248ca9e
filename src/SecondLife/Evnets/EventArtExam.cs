using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 艺考成绩事件
    /// An art student sat the art exam and scored Score.
    /// </summary>
    public class EventArtExam : IEvent
    {
        public int AggregateID { get; set; }

        public int Score { get; set; }

        public void FillData(int score)
        {
            Score = score;
        }
    }
}
