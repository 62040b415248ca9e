using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 艺考选校事件
    /// An art student chose the university (SchoolGuid) to sit its art exam for.
    /// </summary>
    public class EventSelectArtSchool : IEvent
    {
        public int AggregateID { get; set; }

        public string SchoolGuid { get; set; }

        public void FillData(string schoolGuid)
        {
            SchoolGuid = schoolGuid;
        }
    }
}
