using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 人际关系事件
    /// Something done between the player and another person (Action: confessed, proposed, married, broke up, gave
    /// money …), the other's ID and the money that went with it.
    /// </summary>
    public class EventRelationship : IEvent
    {
        public int AggregateID { get; set; }

        public string Action { get; set; }

        public int OtherID { get; set; }

        public long Money { get; set; }

        public void FillData(string action, int otherId, long money)
        {
            Action = action;
            OtherID = otherId;
            Money = money;
        }
    }
}
