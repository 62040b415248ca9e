namespace SecondLife.API
{
    /// <summary>
    /// 学校活动
    /// What a student does in the year's class or university activity: the class activities (play, talk, exercise),
    /// studying a school subject, and at university resting, a club, sport, a course or a campus event. Class is the
    /// window's state before a choice.
    /// </summary>
    public enum EnumSchoolActivity
    {
        Class,
        ClassContact,
        ClassCommunicate,
        ClassWifit,
        Study,
        Rest,
        SocialActivity,
        PhysicalExercise,
        Course,
        Activity,
    }
}
