using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 发型变化事件
    /// A player's hair was done: the hairstyle (HairID) in the colour (HairTexID).
    /// </summary>
    public class EventModifyHair : IEvent
    {
        public int AggregateID { get; set; }

        public int HairID { get; set; }

        public int HairTexID { get; set; }

        public void FillData(int hairId, int hairTexId)
        {
            HairID = hairId;
            HairTexID = hairTexId;
        }
    }
}
