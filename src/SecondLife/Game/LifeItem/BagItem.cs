namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 背包
    /// A bag: the room it gives for anything (Capacity) and, when it is specialised, more room for one section.
    /// </summary>
    public class BagItem : Item
    {
        /// <summary>The room everyone has without a bag.</summary>
        public const int ComnomCapacity = 10;

        public int Capacity;

        /// <summary>The section the bag has more room for when IsSpecialization.</summary>
        public EnumBackpackItemType backpackItemType;

        public int SpecializationCapacity;

        public bool IsSpecialization => SpecializationCapacity > 0;
    }
}
