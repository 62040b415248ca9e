namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 在职数据
    /// The job a player holds; its comprehension grows with what the player learns for it.
    /// </summary>
    public class JobData
    {
        /// <summary>What the player understands of the work.</summary>
        public int Comprehension;
    }
}
