namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 幸运物品
    /// A lucky charm of the lucky shop.
    /// </summary>
    public class LuckyItem : Item
    {
    }
}
