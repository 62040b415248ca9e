namespace SecondLife.Game.LifeEvent
{
    /// <summary>
    /// 人生结果
    /// One effect of an event, a dish, a book …: the attribute Property of a player (Health, Mood, IQ, EQ, Looks,
    /// Virtue, Favorability, or Money) changes by a number rolled from Min to Max, both included.
    /// </summary>
    public class LifeResult
    {
        /// <summary>The name of the changed property (Money for the cash).</summary>
        public string Property;

        public int Min;

        public int Max;
    }
}
