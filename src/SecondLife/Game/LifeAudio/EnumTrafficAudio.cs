namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 交通音效
    /// The sounds of travelling between cities.
    /// AudioManager plays a value from the clip EnumTrafficAudio/ followed by the value's name.
    /// </summary>
    public enum EnumTrafficAudio
    {
        Bus,
        Train,
        chuxian,
    }
}
