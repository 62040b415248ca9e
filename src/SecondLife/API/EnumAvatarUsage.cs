namespace SecondLife.API
{
    /// <summary>
    /// 形象用途
    /// What a person's model is dressed for beyond their own clothes: marry, the wedding outfit (a suit or a gown).
    /// </summary>
    public enum EnumAvatarUsage
    {
        marry,
    }
}
