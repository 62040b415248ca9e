namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 新人生音效
    /// The sounds of starting a new life.
    /// AudioManager plays a value from the clip EnumNewLifeAudio/ followed by the value's name.
    /// </summary>
    public enum EnumNewLifeAudio
    {
        NewlifeStart,
        NewlifeTime,
    }
}
