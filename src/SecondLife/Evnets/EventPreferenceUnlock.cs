using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 喜好解锁事件
    /// The self player found out that the player likes Preference.
    /// </summary>
    public class EventPreferenceUnlock : IEvent
    {
        public int AggregateID { get; set; }

        public string Preference { get; set; }

        public void FillData(string preference)
        {
            Preference = preference;
        }
    }
}
