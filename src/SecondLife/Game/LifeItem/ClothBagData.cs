using SecondLife.Data;

namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 服装包
    /// An outfit in the bag, packed in a clothes bag (the item) under its own name: the clothes, and whether they are worn.
    /// </summary>
    public class ClothBagData : ItemData
    {
        public LifePlayer.ClothData Cloth;

        public bool IsEquip;
        /// <summary>A job's work clothes are not given away.</summary>
        public override bool IsCanGive => base.IsCanGive && !Cloth.IsCareerCloth;
    }
}
