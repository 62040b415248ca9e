namespace SecondLife.Data
{
    /// <summary>
    /// 学段
    /// A stage of school life, numbered as the schools a student has been to: primary school is the first, university
    /// (CellegeStudent) the fourth.
    /// </summary>
    public enum SchoolStage
    {
        None,
        PrimarySchool,
        MiddleSchool,
        HighSchool,
        CellegeStudent,
    }
}
