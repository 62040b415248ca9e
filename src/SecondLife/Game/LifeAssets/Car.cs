using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeAssets
{
    /// <summary>
    /// 汽车
    /// A car of a producer: its kind, speed, durability and what its upkeep costs a year.
    /// </summary>
    public class Car : LifeAsset
    {
        public EnumCarType Type;

        public int Speed;

        public int Durability;

        public ItemPrice YearMaintainPrice;
    }
}
