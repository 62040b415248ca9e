namespace SecondLife.Game.LifeAssets
{
    /// <summary>
    /// 房产
    /// A home the player owns.
    /// </summary>
    public class RealEstate
    {
        public string GUID;
    }
}
