namespace SecondLife.Game.LifeRealtionship
{
    /// <summary>
    /// 互动结果
    /// What an interaction or a course changes: an attribute (Property) of the other person, or with IsSelf of the
    /// self player, by a number drawn from Min to Max.
    /// </summary>
    public class RelationshipActionResult
    {
        public bool IsSelf;

        public string Property;

        public int Min;

        public int Max;
    }
}
