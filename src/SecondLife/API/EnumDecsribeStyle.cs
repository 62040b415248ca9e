namespace SecondLife.API
{
    /// <summary>
    /// 描述样式
    /// How a line of the life's history is shown.
    /// </summary>
    public enum EnumDecsribeStyle
    {
        None,
        Default,
        Normal,
        Story,
        Event,
        Action,
        Describe,
        Soft,
        WithAvatar,
    }
}
