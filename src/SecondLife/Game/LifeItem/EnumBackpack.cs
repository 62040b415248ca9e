namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 背包分区
    /// A section of the bag's list: everyone's room (CommonNum), the room of the bag in use (Bag), the room of each specialised section and
    /// the safe.
    /// </summary>
    public enum EnumBackpack
    {
        CommonNum,
        Bag,
        Books,
        Cloths,
        Equip,
        Food,
        Medicine,
        Sundry,
        StrongBox,
    }
}
