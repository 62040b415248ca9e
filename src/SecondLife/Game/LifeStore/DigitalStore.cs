using System.Collections.Generic;
using System.Linq;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeStore
{
    /// <summary>
    /// 数码商店库存
    /// The digital store's products of the year, each sold under its own name (a limited-edition phone under a
    /// generated model name).
    /// </summary>
    public class DigitalStore : StoreBase
    {
        public DigitalStore(EnumItemType itemType) : base(itemType)
        {
        }

        /// <summary>The name each product is sold under, by its GUID.</summary>
        public Dictionary<string, string> ProductNameDic { get; set; } = new Dictionary<string, string>();

        public bool HaveProductsForSale()
        {
            return SellingItemGUID.Count > 0;
        }

        /// <summary>The products on sale, in the order shown.</summary>
        public List<T> GetAllSellingItem<T>() where T : Item
        {
            var itemDatabase = DatabaseSet.GetDatabase<ItemDatabase>();
            return SellingItemGUID.Select(guid => itemDatabase.GetItemWithTypeAndID(ItemType, guid) as T).Where(item => item != null).ToList();
        }

        public string GetFullName(Item item)
        {
            return ProductNameDic[item.GUID];
        }

        /// <summary>True when the product can be bought: some are left and the life holds none of that name.</summary>
        public bool CheckStore(Item item)
        {
            string name = GetFullName(item);
            return GetItemStoreLeftNum(item) > 0 && Life.CurrentLife.HoldItems.All(o => o.Name != name);
        }

        /// <summary>One of the product is sold.</summary>
        public void HandleSellProduct(Item item)
        {
            ProductStoreDic[item.GUID]--;
        }
    }
}
