namespace SecondLife.Game.LifeDance
{
    /// <summary>
    /// 舞蹈谱面点
    /// The marker lines of the dance exam's board: the main and second theme, the main and second look, and the
    /// chords.
    /// </summary>
    public enum EnumDancePoints
    {
        MianThemePoints,
        SubThemePoints,
        MainAppearancePoints,
        SubAppearancePoints,
        ChordPoints,
    }
}
