namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 超市商品
    /// Everyday goods of the supermarket.
    /// </summary>
    public class SupermarketItem : Item
    {
    }
}
