namespace SecondLife.API
{
    /// <summary>
    /// 健身会员卡
    /// The membership card a player holds; the values are those of EnumMembershipCardType.
    /// </summary>
    public enum EnumGymMembershipCard
    {
        ThreeYear = 0,
        FiveYear = 1,
        SevenYear = 2,
        TenYear = 3,
        Lifetime = 4,
        Ads = 5,
    }
}
