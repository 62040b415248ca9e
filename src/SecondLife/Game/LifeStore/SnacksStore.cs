using System.Collections.Generic;
using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeStore
{
    /// <summary>
    /// 零食店库存
    /// The snack shop's goods of the year; each snack also has a keeping time (ProductTimeDic, in years).
    /// </summary>
    public class SnacksStore : StoreBase
    {
        public SnacksStore(EnumItemType itemType) : base(itemType)
        {
        }

        public Dictionary<string, int> ProductTimeDic { get; set; } = new Dictionary<string, int>();
    }
}
