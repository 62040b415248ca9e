using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeRealtionship;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 家庭数据库
    /// The family table (Data/FamilyDatabase.json): the appellations of each group of people (家人, 亲戚, 朋友), the
    /// courses of family training and the art classes.
    /// </summary>
    public class FamilyDatabase
    {
        public Dictionary<string, List<EnumAppellation>> AppellationGroups = new Dictionary<string, List<EnumAppellation>>();

        /// <summary>The courses of family training a relative may be sent to.</summary>
        public List<FamilyTraining> FamilyTrainings = new List<FamilyTraining>();

        /// <summary>The singing classes a pupil may sign up for.</summary>
        public List<ArtTrainingItem> SingTrainingItems = new List<ArtTrainingItem>();

        /// <summary>The dancing classes a pupil may sign up for.</summary>
        public List<ArtTrainingItem> DanceTrainingItems = new List<ArtTrainingItem>();

        /// <summary>The appellations of the group of this name.</summary>
        public List<EnumAppellation> GetAppellationGroupByName(string name)
        {
            return AppellationGroups[name];
        }
    }
}
