namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 艺术类型
    /// The art a pupil trains in beside school (None, also named Undefined, for none): singing (also named Muscial)
    /// or dancing.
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
