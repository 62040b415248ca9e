namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 最强大脑音效
    /// The music and sounds of the super brain contest.
    /// AudioManager plays a value from the clip EnumSuperBrainAudio/ followed by the value's name.
    /// </summary>
    public enum EnumSuperBrainAudio
    {
        BGMusic,
        Right,
        Wrong,
    }
}
