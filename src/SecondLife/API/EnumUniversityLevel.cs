namespace SecondLife.API
{
    /// <summary>
    /// 大学等级
    /// A university's tier: a key university (重点) or an ordinary one, which callers also name Normal and Department.
    /// </summary>
    public enum EnumUniversityLevel
    {
        Ordinary,
        Key,

        Normal = Ordinary,
        Department = Ordinary,
    }
}
