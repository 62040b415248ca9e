namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 考试音效
    /// The sounds of the middle and high school exams.
    /// AudioManager plays a value from the clip EnumExamAudio/ followed by the value's name.
    /// </summary>
    public enum EnumExamAudio
    {
        HighExamFinish,
        MiddleAnswerRight,
        MiddleBubbleBomb0,
        MiddleBubbleBomb1,
        MiddleBubbleBomb2,
        MiddleShowGrade,
        Ring,
        Select,
    }
}
