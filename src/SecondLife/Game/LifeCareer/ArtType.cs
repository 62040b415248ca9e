namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 艺术类型
    /// The art a pupil trains in beside school (None for none): singing or dancing.
    /// </summary>
    public enum ArtType
    {
        None,
        Sing,
        Dance,
    }
}
