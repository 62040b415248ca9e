namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物物品
    /// A toy or dress the player keeps in the bag, and the games a toy has left in it.
    /// </summary>
    public class PetInteractItem
    {
        public string ItemGUID;

        public EnumPetItem ItemType;

        public int Durability;
    }
}
