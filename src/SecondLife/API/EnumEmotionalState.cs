namespace SecondLife.API
{
    /// <summary>
    /// 情感状态
    /// Where a player stands with the one they love.
    /// </summary>
    public enum EnumEmotionalState
    {
        Single,
        Lover,
    }
}
