namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 保险箱
    /// A strongbox of the bag shop; only a home owner may buy one.
    /// </summary>
    public class StrongBoxItem : Item
    {
        /// <summary>How many kinds of things it keeps.</summary>
        public int Capacity;
    }
}
