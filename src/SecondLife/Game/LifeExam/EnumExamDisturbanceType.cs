namespace SecondLife.Game.LifeExam
{
    /// <summary>
    /// 考试干扰类型
    /// What distracts a student in the middle exam: a text, something in sight, the body, or the world outside.
    /// </summary>
    public enum EnumExamDisturbanceType
    {
        Text,
        LineOfSight,
        Body,
        External,
    }
}
