namespace SecondLife.API
{
    /// <summary>
    /// 体型
    /// The figure a fat value (0 to 100) makes: thin, normal, chubby or fat.
    /// </summary>
    public enum EnumBodyType
    {
        Thin,
        Normal,
        Chubby,
        Fat,
    }
}
