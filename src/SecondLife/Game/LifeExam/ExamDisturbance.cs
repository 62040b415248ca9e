namespace SecondLife.Game.LifeExam
{
    /// <summary>
    /// 考试干扰
    /// A distraction of the middle exam, its name and its kind.
    /// </summary>
    public class ExamDisturbance
    {
        public string Name;

        public EnumExamDisturbanceType Type;
    }
}
