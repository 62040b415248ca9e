namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 卡包物品
    /// A pack of game cards the player holds, opened in the card pack panel.
    /// </summary>
    public class CardItemData : ItemData
    {
    }
}
