using System.Collections.Generic;
using UnityEngine;

namespace SecondLife.Game.LifeHobbyKey
{
    /// <summary>
    /// 年龄段爱好
    /// The hobbies of the people of an age stage (ageRange, both ends included).
    /// </summary>
    public class HobbyKeyAgeStageData
    {
        public string ageStageName;

        public Vector2Int ageRange;

        public List<HobbyKeyData> hobbyKeyDatas = new List<HobbyKeyData>();
    }
}
