using System.Collections.Generic;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物训练表
    /// The skills pets can be taught and the contest's sponsors (Data/PetTrainDataBase.json).
    /// </summary>
    public class PetTrainDataBase
    {
        public List<PetTrain> Tables = new List<PetTrain>();

        /// <summary>The sponsors of the pet contest.</summary>
        public List<PetContestAdvertising> ContestAdvertisings = new List<PetContestAdvertising>();

        public PetTrain FindTrain(string guid)
        {
            return Tables.Find(o => o.GUID == guid);
        }
    }
}
