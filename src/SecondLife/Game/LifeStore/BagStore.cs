using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeStore
{
    /// <summary>
    /// 背包店库存
    /// The bag shop's bags of the year.
    /// </summary>
    public class BagStore : StoreBase
    {
        public BagStore(EnumItemType itemType) : base(itemType)
        {
        }
    }
}
