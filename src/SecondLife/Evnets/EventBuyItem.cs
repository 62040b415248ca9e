using SecondLife.Game.LifeItem;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 购买物品事件
    /// The player bought Num of an item (ItemType, GUID) under Name for Price each.
    /// </summary>
    public class EventBuyItem : IEvent
    {
        public int AggregateID { get; set; }

        public string Name { get; set; }

        public EnumItemType ItemType { get; set; }

        public string GUID { get; set; }

        public int Price { get; set; }

        public int Num { get; set; }

        public bool IsPrison { get; set; }

        public void FillData(string name, Item item, int price, int num, bool isPrison)
        {
            Name = name;
            ItemType = item.ItemType;
            GUID = item.GUID;
            Price = price;
            Num = num;
            IsPrison = isPrison;
        }
    }
}
