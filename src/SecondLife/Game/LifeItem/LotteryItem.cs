namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 彩票物品
    /// The lottery ticket as an item of the bag: it is not in the item table, each ticket is its own LotteryData.
    /// </summary>
    public class LotteryItem : Item
    {
        public const string LotteryGUID = "caipiao";

        public LotteryItem()
        {
            GUID = LotteryGUID;
            ItemType = EnumItemType.Lottery;
        }
    }
}
