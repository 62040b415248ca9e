namespace SecondLife.Game.LifeDeathReview
{
    /// <summary>
    /// 排行榜类型
    /// The leaderboards of the online server: lifetime, wealth, children, charity, the lap times of the 海山 and
    /// 江平 tracks, and the pigeons' flights (not listed on the menu).
    /// </summary>
    public enum EnumRankType
    {
        LIFE,
        MONEY,
        CHILDREN,
        DONATE,
        TanalHalf,
        TanalHalfTheTown,
        PigeonFlyDistance,
    }
}
