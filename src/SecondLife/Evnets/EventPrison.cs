using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 服刑事件
    /// A prisoner's points changed by Score, or the years left by Years (a commutation is negative); the points and
    /// years left after it.
    /// </summary>
    public class EventPrison : IEvent
    {
        public int AggregateID { get; set; }

        public int Score { get; set; }

        public int Years { get; set; }

        public int ScoreAfter { get; set; }

        public int YearsAfter { get; set; }

        public void FillData(int score, int years, int scoreAfter, int yearsAfter)
        {
            Score = score;
            Years = years;
            ScoreAfter = scoreAfter;
            YearsAfter = yearsAfter;
        }
    }
}
