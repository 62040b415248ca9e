namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 持有物品
    /// Items of one kind that the life holds: the item (its type and GUID in the item table), the name it was
    /// bought under, how many and the section of the bag it is kept in.
    /// </summary>
    public class ItemData
    {
        public string GUID;

        public EnumItemType ItemType;

        public string Name;

        public int HoldCount;

        /// <summary>A note on the items kept with them (empty for none).</summary>
        public string Des;

        public EnumBackpackItemType backpackItemType;

        /// <summary>True for what was got in prison, the only things usable there.</summary>
        public bool IsPrison;

        /// <summary>The section of the bag that items of this type go to.</summary>
        public static EnumBackpackItemType GetBackpackItemType(EnumItemType itemType)
        {
            switch (itemType)
            {
                case EnumItemType.Snacks:
                case EnumItemType.Drinks:
                case EnumItemType.DryGoods:
                    return EnumBackpackItemType.Food;
                case EnumItemType.Book:
                    return EnumBackpackItemType.Books;
                case EnumItemType.Drugstore:
                    return EnumBackpackItemType.Medicine;
                case EnumItemType.Clothing:
                    return EnumBackpackItemType.Cloths;
                case EnumItemType.Bags:
                case EnumItemType.StrongBox:
                case EnumItemType.Digital:
                    return EnumBackpackItemType.Equip;
                default:
                    return EnumBackpackItemType.Sundry;
            }
        }
    }
}
