using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 玩家疾病事件
    /// A player got the illness SickName (IsGetSick), or was cured of it.
    /// </summary>
    public class EventPlayerSick : IEvent
    {
        public int AggregateID { get; set; }

        public string SickName { get; set; }

        public bool IsGetSick { get; set; }

        public void FillData(string sickName, bool isGetSick = false)
        {
            SickName = sickName;
            IsGetSick = isGetSick;
        }
    }
}
