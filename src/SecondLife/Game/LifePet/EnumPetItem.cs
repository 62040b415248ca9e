namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物物品类型
    /// The kinds of pet things a player keeps in the bag: toys to play with and clothes to dress up in.
    /// </summary>
    public enum EnumPetItem
    {
        Play,
        PetDressUp,

        Costumes = PetDressUp,
    }
}
