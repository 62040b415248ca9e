namespace SecondLife.API
{
    /// <summary>
    /// 邀请答复
    /// How an invited relative answers: comes at once, comes but grudgingly, or refuses.
    /// </summary>
    public enum EnumInviteAnswer
    {
        AcceptNow,
        InqorNow,
        RefuseNow,
    }
}
