using System;
using SecondLife.API;

namespace SecondLife.Game.LifeCloth
{
    /// <summary>
    /// 年度服装
    /// An outfit the clothes shop sells this year at this price: the advertised, new and discounted ones come first,
    /// then the rest, each kind by price.
    /// </summary>
    public class ClothYearData : IComparable<ClothYearData>
    {
        public string ClothName;

        public EnumGender Gender;

        public EnumLifeStage LifeStage;

        public int ModelIndex;

        public int Version;

        public int Price;

        public EnumClothTimeType TimeType;

        public int CompareTo(ClothYearData other)
        {
            int rank = Rank(TimeType).CompareTo(Rank(other.TimeType));
            return rank != 0 ? rank : Price.CompareTo(other.Price);
        }

        private static int Rank(EnumClothTimeType type)
        {
            return type == EnumClothTimeType.NewsPaper || type == EnumClothTimeType.SecondHandAppliance || type == EnumClothTimeType.Other ? 0 : 1;
        }
    }
}
