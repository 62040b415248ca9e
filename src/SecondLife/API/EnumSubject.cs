namespace SecondLife.API
{
    /// <summary>
    /// 学科
    /// A subject: the four school subjects (the last is science at primary school and the combined subject 综合 after
    /// it, one subject under several names), PE, the three university course kinds, AllSubjects for an activity of no
    /// one subject, All for every subject, None for no choice.
    /// </summary>
    public enum EnumSubject
    {
        None,
        Chinese,
        Math,
        English,
        Science,
        Physical,
        Major,
        Elective,
        General,
        AllSubjects,
        All,

        中文 = Chinese,
        数学 = Math,
        英语 = English,
        综合 = Science,
        Integrate = Science,
    }
}
