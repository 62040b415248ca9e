using System.Collections.Generic;
using SecondLife.API;

namespace SecondLife.Game.LifeFacial
{
    /// <summary>
    /// 服装表
    /// The outfits of the models of these genders and life stages; a person's LifeAvatar.ClothID is a place among them.
    /// </summary>
    public class ClothMap
    {
        public List<EnumGender> Genders = new List<EnumGender>();

        public List<EnumLifeStage> LifeStages = new List<EnumLifeStage>();

        public List<ClothUnion> ClothUnions = new List<ClothUnion>();
    }
}
