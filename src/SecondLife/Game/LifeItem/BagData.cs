namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 背包物品
    /// A bag the player holds; the one in use (IsEquip) gives its room to the bag.
    /// </summary>
    public class BagData : ItemData
    {
        /// <summary>True while it is in use.</summary>
        public bool IsEquip;
    }
}
