namespace SecondLife.API
{
    /// <summary>
    /// 职业类型
    /// The kind of a career: the project-based careers (Academic, Carrier and the military ones) work on the
    /// hidden-profession screen; Student and NoProff are no real job.
    /// </summary>
    public enum EnumCareerType
    {
        NoProff,
        Student,
        Normal,
        Academic,
        Carrier,
        Military,
        MilitaryOccupations,
    }
}
