namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 商务类型
    /// The kinds of commercial order a star takes.
    /// </summary>
    public enum EnumCommercialOrder
    {
        Endorsement,
    }
}
