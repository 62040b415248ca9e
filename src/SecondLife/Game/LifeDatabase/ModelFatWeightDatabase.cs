using System.Collections.Generic;
using System.Linq;
using SecondLife.API;
using SecondLife.Game.LifeFacial;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 模型胖瘦表
    /// How the models swell (Data/ModelFatWeightDatabase.json): the figure of each fat value, the outfits of each
    /// gender and stage with the weight each figure gives their materials, and the names of the work clothes.
    /// </summary>
    public class ModelFatWeightDatabase
    {
        /// <summary>The highest fat value of each figure.</summary>
        public Dictionary<EnumBodyType, int> BodyTypeMaxFat = new Dictionary<EnumBodyType, int>();

        public List<ClothMap> ClothMaps = new List<ClothMap>();

        /// <summary>The career each set of work clothes is named after, as the career table names it.</summary>
        public Dictionary<EnumCareerCloth, string> CareerClothNames = new Dictionary<EnumCareerCloth, string>();

        /// <summary>The figure of the fat value: the first whose highest fat reaches it (the last beyond all).</summary>
        public EnumBodyType GetBodyType(int fat)
        {
            foreach (var item in BodyTypeMaxFat.OrderBy(o => o.Value))
            {
                if (fat <= item.Value)
                {
                    return item.Key;
                }
            }
            return EnumBodyType.Fat;
        }

        public ClothMap GetClothMap(EnumGender gender, EnumLifeStage stage)
        {
            return ClothMaps.Find(map => map.Genders.Contains(gender) && map.LifeStages.Contains(stage));
        }

        public string GetEnumCareerClothName(EnumCareerCloth cloth)
        {
            return CareerClothNames[cloth];
        }
    }
}
