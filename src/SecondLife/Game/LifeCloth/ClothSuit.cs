using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeCloth
{
    /// <summary>
    /// 服装款式
    /// A row of the clothes table: an outfit of one gender for the life stages it is made in, of a cut (ModelIndex; -1
    /// for a one-piece) in a version, its price, how it is on sale, and how many variants each component has ("skin"
    /// for a one-piece).
    /// </summary>
    public class ClothSuit
    {
        public const string BodySkinKey = "skin";

        public string Name;

        public EnumGender Gender;

        public List<EnumLifeStage> Stages = new List<EnumLifeStage>();

        public int ModelIndex;

        public int Version;

        public ItemPrice Price;

        public EnumClothTimeType TimeType;

        public Dictionary<string, int> Variants = new Dictionary<string, int>();

        public bool IsBodySkin => ModelIndex < 0;
    }
}
