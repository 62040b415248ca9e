using System;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifePet;

namespace SecondLife.Data
{
    public partial class LifePlayer
    {
        /// <summary>
        /// 宠物训练数据
        /// A skill a pet has learnt and how well it has it, in percent.
        /// </summary>
        public class PetTrainData
        {
            public string PetTrainConfigGUID;

            public int Proficiency;

            public PetTrain GetPetTrainConfig()
            {
                return DatabaseSet.GetDatabase<PetTrainDataBase>().FindTrain(PetTrainConfigGUID);
            }

            public int GetProficiencyPercent()
            {
                return Math.Clamp(Proficiency, 0, 100);
            }
        }
    }
}
