using SecondLife.API;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 学校活动事件
    /// A student took part in the year's class or university activity (Activity), on a subject when it was a study.
    /// </summary>
    public class EventStudyActivity : IEvent
    {
        public int AggregateID { get; set; }

        public EnumSchoolActivity Activity { get; set; }

        public EnumSubject Subject { get; set; }

        public void FillData(EnumSchoolActivity activity, EnumSubject subject)
        {
            Activity = activity;
            Subject = subject;
        }
    }
}
