namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 幸运物品
    /// A lucky charm the player holds.
    /// </summary>
    public class LuckyData : ItemData
    {
    }
}
