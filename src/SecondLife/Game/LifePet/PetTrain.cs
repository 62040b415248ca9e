using System.Collections.Generic;
using SecondLife.Game.LifeEvent;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物训练项目
    /// A skill a pet can be taught: its stars, talent kind, the species it suits, the conditions that unlock it, the
    /// animations of a lesson and the scores it earns at a contest.
    /// </summary>
    public class PetTrain
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public int StarsLevel;

        public EnumPetCompatibility EnumPetCompatibility;

        public List<string> SuitableSpecies = new List<string>();

        public List<LifeConditionData> unlockingConditions = new List<LifeConditionData>();

        public List<string> TrainAnimList = new List<string>();

        public Vector2Int TrainContestGrade;

        public Vector2Int BeautyContestGrade;
    }
}
