using System.Collections.Generic;
using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeStore
{
    /// <summary>
    /// 超市库存
    /// The supermarket's goods of the year: the first SpecialDisCount are discounted, the next SpecialUpCount marked up.
    /// </summary>
    public class SupermarketStore : StoreBase
    {
        public SupermarketStore(EnumItemType itemType) : base(itemType)
        {
        }

        public int SpecialDisCount { get; set; }

        public int SpecialUpCount { get; set; }
    }
}
