namespace SecondLife.API
{
    /// <summary>
    /// 考试
    /// The exams of a school life: the middle-school exam (中考), the high-school exam (高考) and the two art exams;
    /// each stands under two names (MidExam and Middle, HighExam and High, SingExam and Sing, DanceExam and Dance).
    /// </summary>
    public enum EnumExam
    {
        MidExam,
        HighExam,
        SingExam,
        DanceExam,

        Middle = MidExam,
        High = HighExam,
        Sing = SingExam,
        Dance = DanceExam,
    }
}
