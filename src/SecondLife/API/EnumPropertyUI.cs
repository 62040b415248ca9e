namespace SecondLife.API
{
    /// <summary>
    /// 属性栏
    /// The bars of a player's attributes on the screen, from Mood to Virtue in the order shown.
    /// </summary>
    public enum EnumPropertyUI
    {
        Mood,
        Health,
        Looks,
        IQ,
        EQ,
        Virtue,
    }
}
