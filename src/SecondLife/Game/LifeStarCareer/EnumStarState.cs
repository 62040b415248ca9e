namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 明星状态
    /// Where a star stands: not one (None), still training (Student), on their own (Freelancer) or under contract
    /// with a company (Employee).
    /// </summary>
    public enum EnumStarState
    {
        None,
        Student,
        Freelancer,
        Employee,
    }
}
