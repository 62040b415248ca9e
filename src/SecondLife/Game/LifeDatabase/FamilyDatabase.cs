using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Game.LifeCareer;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 家庭数据库
    /// The family table (Data/FamilyDatabase.json): the appellations of each group of people (家人, 亲戚, 朋友), and the
    /// singing and dance classes a child can be sent to.
    /// </summary>
    public class FamilyDatabase
    {
        public Dictionary<string, List<EnumAppellation>> AppellationGroups = new Dictionary<string, List<EnumAppellation>>();

        public List<ArtTrainingItem> SingTrainingItems = new List<ArtTrainingItem>();

        public List<ArtTrainingItem> DanceTrainingItems = new List<ArtTrainingItem>();

        /// <summary>The appellations of the group of this name.</summary>
        public List<EnumAppellation> GetAppellationGroupByName(string name)
        {
            return AppellationGroups[name];
        }
    }
}
