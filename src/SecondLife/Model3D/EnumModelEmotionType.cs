namespace SecondLife.Model3D
{
    /// <summary>
    /// 模型表情
    /// What a person's model shows: the moods from very sad to overflowing, and the turns between them (a mood
    /// rising from low or from high, or falling).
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
    }
}
