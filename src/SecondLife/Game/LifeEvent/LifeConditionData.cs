namespace SecondLife.Game.LifeEvent
{
    /// <summary>
    /// 条件数据
    /// One condition: the attribute of this name (Age, Health, Mood, IQ, Looks, Favorbility …) is at least Min; its
    /// text for the player is "[LifeCondition.{Property}Format]" filled with Min.
    /// </summary>
    public class LifeConditionData
    {
        public string Property;

        public int Min;
    }
}
