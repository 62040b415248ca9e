namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 天赋音效
    /// The sounds of the talent panel.
    /// AudioManager plays a value from the clip EnumTalentAudio/ followed by the value's name.
    /// </summary>
    public enum EnumTalentAudio
    {
        fix_map_switch,
        fix_predict_aquired,
        fix_star_aquired,
    }
}
