namespace SecondLife.API
{
    /// <summary>
    /// 职业服装
    /// The careers that have their own work clothes: those of the career table, the star and the racer.
    /// </summary>
    public enum EnumCareerCloth
    {
        Accountant,
        Sales,
        Researcher,
        Star,
        CarRace,
    }
}
