using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.LifeCity;

namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 物品价格
    /// An item's base price and what it costs where the self player lives: goods cost more on the east coast and in
    /// bigger cities, less in the north-west and in villages; medicine keeps the state's price everywhere.
    /// </summary>
    public class ItemPrice
    {
        /// <summary>The price in a city of the central section.</summary>
        public long Base;

        /// <summary>The lowest price, the base before the region and the city count.</summary>
        public long Min => Base;

        /// <summary>The price where the self player lives now.</summary>
        public long GetRegionPrice()
        {
            var player = LifePlayer.SelfPlayer;
            return (long)(Base * RegionRate(player.CurrentRegion) * LevelRate(player.CurrentCityLevel));
        }

        /// <summary>The price of a medicine, the same in every city.</summary>
        public long GetMedicinePrice()
        {
            return Base;
        }

        private static double RegionRate(EnumRegion region)
        {
            switch (region)
            {
                case EnumRegion.EastCoast:
                    return 1.2;
                case EnumRegion.NorthWestern:
                    return 0.9;
                default:
                    return 1;
            }
        }

        private static double LevelRate(EnumCityLevel level)
        {
            switch (level)
            {
                case EnumCityLevel.Village:
                    return 0.8;
                case EnumCityLevel.BigCity:
                    return 1.1;
                case EnumCityLevel.Metropolis:
                    return 1.25;
                default:
                    return 1;
            }
        }
    }
}
