namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 生涯描述
    /// The texts of the school and working life, by part.
    /// </summary>
    public class CareerDescription
    {
        public StudyDescription StudyDescription = new StudyDescription();
    }
}
