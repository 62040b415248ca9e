using System.Collections.Generic;
using SecondLife.Game.LifeCareer;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 家庭表
    /// The family table (Data/FamilyDatabase.json): the singing and dance classes a child can be sent to.
    /// </summary>
    public class FamilyDatabase
    {
        public List<ArtTrainingItem> SingTrainingItems = new List<ArtTrainingItem>();

        public List<ArtTrainingItem> DanceTrainingItems = new List<ArtTrainingItem>();
    }
}
