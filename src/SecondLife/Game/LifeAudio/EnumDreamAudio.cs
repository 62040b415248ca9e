namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 奇异梦境音效
    /// The sounds of the strange dream.
    /// AudioManager plays a value from the clip EnumDreamAudio/ followed by the value's name.
    /// </summary>
    public enum EnumDreamAudio
    {
        StrangeDreamClick,
        StrangeDreamStart,
        DreamNature,
        DreamDesert,
        DreamFutureCity,
        DreamClouds,
    }
}
