namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 艺术类型
    /// The art a player trains in: none (also named Undefined), singing (also named Muscial) or dance.
    /// </summary>
    public enum ArtType
    {
        None,
        Sing,
        Dance,

        Undefined = None,
        Muscial = Sing,
    }
}
