namespace SecondLife.Data.DailySign
{
    /// <summary>
    /// 签到奖励类型
    /// What a sign-in reward gives: diamonds, a talent, or a tombstone style.
    /// </summary>
    public enum EnumSignEffect
    {
        Diamond,
        Talent,
        Tombstone,
    }
}
