using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeStore
{
    /// <summary>
    /// 幸运商店库存
    /// The lucky shop's charms of the year.
    /// </summary>
    public class LuckyStore : StoreBase
    {
        public LuckyStore(EnumItemType itemType) : base(itemType)
        {
        }
    }
}
