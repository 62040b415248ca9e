namespace SecondLife.API
{
    /// <summary>
    /// 大学等级
    /// A university's tier: a key university (重点), an ordinary one or an art academy (艺术院校), which callers also name Normal and Department.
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
