namespace SecondLife.API
{
    /// <summary>
    /// 大学等级
    /// A university's tier: a key university (重点), an ordinary one (which callers also name Normal and Department), or
    /// an art academy.
    /// </summary>
    public enum EnumUniversityLevel
    {
        Ordinary,
        Key,
        Art,

        Normal = Ordinary,
        Department = Ordinary,
    }
}
