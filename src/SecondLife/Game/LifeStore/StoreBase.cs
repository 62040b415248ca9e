using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeTalent;

namespace SecondLife.Game.LifeStore
{
    /// <summary>
    /// 商店库存
    /// A shop's goods of the year in one city: what it sells (SellingItemGUID, in the order shown), each item's price
    /// and the stock left. A shop panel rolls it once a year and keeps it as the data of a year behaviour.
    /// </summary>
    public class StoreBase
    {
        /// <summary>What each level of the equipped wealth omen takes off the prices, and the most it takes.</summary>
        private const double WealthDiscountPerLv = 0.05;

        private const double MaxWealthDiscount = 0.5;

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

        /// <summary>
        /// Applies the player's talents to the year's prices: the wealth omen (MidasTouch) equipped and usable takes
        /// 5% off every price for each level it works at, half of it at most.
        /// </summary>
        public void HandleTalent()
        {
            var talentCenter = App.Make<TalentCenter>();
            var loaded = talentCenter.GetLoadedTalents(true);
            if (!loaded.TryGetValue(EnumTalent.MidasTouch, out var wealth))
            {
                return;
            }
            double discount = Math.Min(MaxWealthDiscount, WealthDiscountPerLv * talentCenter.GetFinalLv(wealth, loaded));
            foreach (var guid in PriceDic.Keys.ToList())
            {
                PriceDic[guid] = (int)(PriceDic[guid] * (1 - discount));
            }
        }
    }
}
