namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 卡包
    /// A pack of game cards as an item; an exotic pack is a rare one.
    /// </summary>
    public class CardItem : Item
    {
        public bool Exotic;

        public CardItem()
        {
            ItemType = EnumItemType.Card;
        }
    }
}
