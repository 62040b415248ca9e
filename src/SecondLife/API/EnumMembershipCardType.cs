namespace SecondLife.API
{
    /// <summary>
    /// 会员卡选择
    /// The membership card chosen in the gym's card window (None for no choice); its value is the type Life.BuyCard takes.
    /// </summary>
    public enum EnumMembershipCardType
    {
        None = -1,
        ThreeYearCard = 0,
        FiveYearCard = 1,
        SevenYearCard = 2,
        TenYearCard = 3,
        MyLifeCard = 4,
        ADSCard = 5,
    }
}
