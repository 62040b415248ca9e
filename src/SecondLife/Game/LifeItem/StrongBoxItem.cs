namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 保险箱
    /// A strongbox of the bag shop; only a home owner may buy one.
    /// </summary>
    public class StrongBoxItem : Item
    {
    }
}
