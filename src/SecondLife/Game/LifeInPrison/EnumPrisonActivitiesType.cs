namespace SecondLife.Game.LifeInPrison
{
    /// <summary>
    /// 监狱设施
    /// A facility of the prison: the office, labour, the playground, the multimedia class and the market; the prisoner's
    /// card names three of them otherwise.
    /// </summary>
    public enum EnumPrisonActivitiesType
    {
        Office,
        Work,
        Playground,
        MultiMedia,
        Market,

        PlayGround = Playground,
        Multimedia = MultiMedia,
        Mall = Market,
    }
}
