namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 疾病类型
    /// The kind of an illness: of the body (the outpatient department), of the mind (psychiatry), or a harmless
    /// one (also treated by the prison's hospital).
    /// </summary>
    public enum EnumSickType
    {
        Physical = 0,
        Spirit = 1,
        Harmless = 2,
    }
}
