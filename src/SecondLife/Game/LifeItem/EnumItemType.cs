namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 物品类型
    /// What kind of goods an item is; it names the item's unit (DescriptionDatabase.ItemUnit) and its section of the bag.
    /// </summary>
    public enum EnumItemType
    {
        Snacks,
        Drinks,
        DryGoods,
        Book,
        Bags,
        StrongBox,
        Lucky,
        Drugstore,
        Digital,
        Clothing,
        Card,
        Lottery,
    }
}
