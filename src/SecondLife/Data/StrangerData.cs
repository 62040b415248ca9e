using System.Collections.Generic;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeFacial;
using SecondLife.Game.LifeHobbyKey;
using SecondLife.Game.LifeItem;
using UnityEngine;

namespace SecondLife.Data
{
    /// <summary>
    /// 陌生人数据
    /// What a person not yet of the life is made from when they join it (a new friend, an adopted child, a match):
    /// name, gender, the ranges their age, looks and health are drawn from, personality, job and salary, love state
    /// and look.
    /// </summary>
    public class StrangerData
    {
        public string FirstName;

        public string LastName;

        public EnumGender Gender;

        public Vector2Int AgeRange;

        public Vector2Int Looks;

        public Vector2Int Health = new Vector2Int(60, 100);

        public string PersonalityName;

        public string JobName;

        public long Salary;

        public EnumEmotionalState EmotionalState;

        public LifeAvatar Avatar;

        public LifePlayer.ClothData ClothData;

        [JsonProperty]
        private Dictionary<EnumGoodsTag, List<string>> m_TagList;

        /// <summary>What the stranger likes, by kind of goods; drawn when first asked for.</summary>
        [JsonIgnore]
        public Dictionary<EnumGoodsTag, List<string>> TagList => m_TagList ??= DatabaseSet.GetDatabase<HobbyKeyDataBase>().RollPreferences();

        /// <summary>Gives the stranger a personality when none was given (not the special ones strangers do not get).</summary>
        public void InitPersonalityStuff()
        {
            if (string.IsNullOrEmpty(PersonalityName))
            {
                PersonalityName = DatabaseSet.GetDatabase<PersonalityDatabase>().GetRandomPersonality(1, new List<int> { 17 })[0];
            }
        }
    }
}
