using SecondLife.Game.LifeItem;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 物品变动事件
    /// Held items (ItemType, GUID, Name) changed: Num more (fewer when negative) in the bag, for Price each (for an
    /// equip, 1 put in use and 0 put away), going to Target (a receiver's ID, StrongBox for the strongbox; null for none).
    /// </summary>
    public class EventItemChange : IEvent
    {
        public int AggregateID { get; set; }

        public EnumItemType ItemType { get; set; }

        public string GUID { get; set; }

        public string Name { get; set; }

        public int Num { get; set; }

        public int Price { get; set; }

        public string Target { get; set; }

        public void FillData(ItemData data, int num, int price, string target)
        {
            ItemType = data.ItemType;
            GUID = data.GUID;
            Name = data.Name;
            Num = num;
            Price = price;
            Target = target;
        }
    }
}
