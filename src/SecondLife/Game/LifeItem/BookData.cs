namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 书籍物品
    /// A book the player holds; it is read (used) at an age within its usage range.
    /// </summary>
    public class BookData : ItemData
    {
    }
}
