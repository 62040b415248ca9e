namespace SecondLife.API
{
    /// <summary>
    /// 情感状态
    /// Where a player stands in love: a child (too young), single, dating someone, or married (Lover, also named
    /// Loved).
    /// </summary>
    public enum EnumEmotionalState
    {
        Single,
        Child,
        Dating,
        Lover,

        Loved = Lover,
    }
}
