namespace SecondLife.Model3D
{
    /// <summary>
    /// 模型表情
    /// The faces a person's model makes: the moods, from very sad to overflowing, the turns a mood takes, and the
    /// faces of a moment (happy, thinking).
    /// </summary>
    public enum EnumModelEmotionType
    {
        Idle,
        VerySad,
        Sad,
        Blue,
        Cheerful,
        VeryHappy,
        BubbleOverflow,
        GoodFromDown,
        GoodFromUP,
        NoGoodFromLow,
        NoGoodFromUP,
        HAPPY,
        THINK,
        Motion3,
    }
}
