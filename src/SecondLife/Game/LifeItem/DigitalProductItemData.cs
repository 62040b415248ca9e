namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 数码产品物品
    /// A digital product the player holds; one of each kind is in use (IsEquip).
    /// </summary>
    public class DigitalProductItemData : ItemData
    {
        /// <summary>True while it is in use.</summary>
        public bool IsEquip;
    }
}
