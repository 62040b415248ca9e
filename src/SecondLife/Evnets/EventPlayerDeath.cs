using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 死亡事件
    /// The player died at Age: the title and text of the news, and the cause.
    /// </summary>
    public class EventPlayerDeath : IEvent
    {
        public int AggregateID { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public string DeathReason { get; set; }

        public int Age { get; set; }

        public void FillData(string title, string content, string deathReason, int age)
        {
            Title = title;
            Content = content;
            DeathReason = deathReason;
            Age = age;
        }
    }
}
