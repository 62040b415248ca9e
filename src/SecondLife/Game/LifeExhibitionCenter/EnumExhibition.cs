namespace SecondLife.Game.LifeExhibitionCenter
{
    /// <summary>
    /// 会展类型
    /// The kinds of exhibition; each has its own ticket looks.
    /// </summary>
    public enum EnumExhibition
    {
        Art,
        Science,
        Business,
    }
}
