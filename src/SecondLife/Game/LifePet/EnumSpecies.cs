namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物物种
    /// The species the pet market sells.
    /// </summary>
    public enum EnumSpecies
    {
        dog,
        cat,
    }
}
