namespace SecondLife.API
{
    /// <summary>
    /// What a dialog option is besides a button: Auto is also chosen when the dialog's time runs out; TimeOut is
    /// not shown and is chosen only then. The other kinds are plain options.
    /// </summary>
    public enum EnumEventType
    {
        None,
        AddOption_OK,
        Auto,
        Default,
        Event1,
        Game,
        NORMAL,
        NPC,
        Pop,
        TimeOut,
        Empty = None,
        Nothing = None
    }
}
