namespace SecondLife.Game.LifeBar
{
    /// <summary>
    /// 小食
    /// A snack of the bar: it goes with the drinks and sobers.
    /// </summary>
    public class BarRefreshments : BarItem
    {
    }
}
