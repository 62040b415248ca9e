namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 背包物品分类
    /// The section of the bag an item is kept in; a specialised bag has room of its own for one section.
    /// </summary>
    public enum EnumBackpackItemType
    {
        Medicine,
        Books,
        Cloths,
        Equip,
        Food,
        Sundry,
    }
}
