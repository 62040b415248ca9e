using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 爱好变更事件
    /// The player took up the hobby Key ("age stage/hobby").
    /// </summary>
    public class EventAgestageHobbyKey : IEvent
    {
        public int AggregateID { get; set; }

        public string Key { get; set; }

        public void FillData(string key)
        {
            Key = key;
        }
    }
}
