namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物意愿
    /// What a pet wishes for this year: nothing, to play with a toy, or to wear a dress.
    /// </summary>
    public enum EnumPetWill
    {
        None,
        PlayInteractItem,
        CanChangeDress,
    }
}
