using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 购买服装事件
    /// The player bought an outfit (cut ModelIndex, Version) for Price, packed under Name, for the player ForPlayerID (0 for themself).
    /// </summary>
    public class EventBuyCloth : IEvent
    {
        public int AggregateID { get; set; }

        public string Name { get; set; }

        public int ModelIndex { get; set; }

        public int Version { get; set; }

        public int Price { get; set; }

        public int ForPlayerID { get; set; }

        public void FillData(string name, int modelIndex, int version, int price, int forPlayerId)
        {
            Name = name;
            ModelIndex = modelIndex;
            Version = version;
            Price = price;
            ForPlayerID = forPlayerId;
        }
    }
}
