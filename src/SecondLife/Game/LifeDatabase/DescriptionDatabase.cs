using System.Collections.Generic;
using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 描述数据库
    /// The game's descriptive texts (table Data/DescriptionDatabase.json).
    /// </summary>
    public class DescriptionDatabase
    {
        /// <summary>The lines of which one is shown while a new life begins.</summary>
        public List<string> StartNewLifeDescList = new List<string>();

        /// <summary>The unit each type of item is counted in (个, 本, 盒 …).</summary>
        public Dictionary<EnumItemType, string> ItemUnit = new Dictionary<EnumItemType, string>();
    }
}
