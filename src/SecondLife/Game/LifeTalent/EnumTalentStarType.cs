namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 星体类型
    /// The kinds of heavenly body a star-body talent is.
    /// </summary>
    public enum EnumTalentStarType
    {
        Star,
        Planet,
        Satellite,
        Comet,
    }
}
