using System.Collections.Generic;
using SecondLife.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 家庭数据库
    /// The family table (Data/FamilyDatabase.json): the appellations of each group of people (家人, 亲戚, 朋友).
    /// </summary>
    public class FamilyDatabase
    {
        public Dictionary<string, List<EnumAppellation>> AppellationGroups = new Dictionary<string, List<EnumAppellation>>();

        /// <summary>The appellations of the group of this name.</summary>
        public List<EnumAppellation> GetAppellationGroupByName(string name)
        {
            return AppellationGroups[name];
        }
    }
}
