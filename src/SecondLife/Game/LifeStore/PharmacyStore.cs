using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeStore
{
    /// <summary>
    /// 药店库存
    /// The pharmacy's medicines of the year.
    /// </summary>
    public class PharmacyStore : StoreBase
    {
        public PharmacyStore(EnumItemType itemType) : base(itemType)
        {
        }
    }
}
