namespace SecondLife.Game.LifeStickers
{
    /// <summary>
    /// 贴纸用途
    /// The sticker a line of the life's history carries.
    /// </summary>
    public enum EnumStickersUse
    {
        None,
        Achievement,
        Marriage,
        Restaurant,
        Trade,
        UseFishingTool,
        Year_8,
    }
}
