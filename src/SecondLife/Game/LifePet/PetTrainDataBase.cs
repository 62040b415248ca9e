using System.Collections.Generic;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物训练表
    /// The skills pets can be taught (Data/PetTrainDataBase.json).
    /// </summary>
    public class PetTrainDataBase
    {
        public List<PetTrain> Tables = new List<PetTrain>();

        public PetTrain FindTrain(string guid)
        {
            return Tables.Find(o => o.GUID == guid);
        }
    }
}
