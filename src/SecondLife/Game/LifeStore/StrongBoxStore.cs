using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeStore
{
    /// <summary>
    /// 保险箱库存
    /// The bag shop's strongboxes of the year.
    /// </summary>
    public class StrongBoxStore : StoreBase
    {
        public StrongBoxStore(EnumItemType itemType) : base(itemType)
        {
        }

        /// <summary>How many kinds of strongbox the shop has.</summary>
        public int StoreItemCount { get; set; }
    }
}
