namespace SecondLife.API
{
    /// <summary>
    /// 人生状态
    /// What a player's life is about now: a small child, at school, without work, in a job, retired, in prison or
    /// dead. Job, Retire and Pensioner name Occupation, Retired and NoJob.
    /// </summary>
    public enum EnumLifeStatus
    {
        Unknown,
        Child,
        Student,
        NoJob,
        Occupation,
        Retired,
        Prisoner,
        Dead,

        Job = Occupation,
        Retire = Retired,
        Pensioner = NoJob,
    }
}
