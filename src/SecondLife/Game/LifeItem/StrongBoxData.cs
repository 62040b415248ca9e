namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 保险箱物品
    /// A strongbox the player holds; the one in use (IsEquip) keeps things apart in HoldBoxItem.
    /// </summary>
    public class StrongBoxData : ItemData
    {
        /// <summary>True while it is in use.</summary>
        public bool IsEquip;
    }
}
