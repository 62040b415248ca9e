using System.Collections.Generic;
using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeStore
{
    /// <summary>
    /// 商店库存
    /// A shop's goods of the year in one city: what it sells (SellingItemGUID, in the order shown), each item's price
    /// and the stock left. A shop panel rolls it once a year and keeps it as the data of a year behaviour.
    /// </summary>
    public class StoreBase
    {
        public StoreBase(EnumItemType itemType)
        {
            ItemType = itemType;
        }

        /// <summary>The kind of goods the shop sells.</summary>
        public EnumItemType ItemType { get; }

        /// <summary>How many of the first goods are on special offer.</summary>
        public int SpecialCount { get; set; }

        public List<string> SellingItemGUID { get; set; } = new List<string>();

        /// <summary>The price of each item by its GUID.</summary>
        public Dictionary<string, int> PriceDic { get; set; } = new Dictionary<string, int>();

        /// <summary>The stock left of each item by its GUID.</summary>
        public Dictionary<string, int> ProductStoreDic { get; set; } = new Dictionary<string, int>();

        public int GetItemPrice(Item item)
        {
            return PriceDic[item.GUID];
        }

        /// <summary>The stock left of the item; 0 for what the shop does not sell.</summary>
        public int GetItemStoreLeftNum(Item item)
        {
            return ProductStoreDic.TryGetValue(item.GUID, out int num) ? num : 0;
        }

        /// <summary>Applies the self player's talents to the year's prices and stock.</summary>
        public void HandleTalent()
        {
            // TALENT-PENDING
        }
    }
}
