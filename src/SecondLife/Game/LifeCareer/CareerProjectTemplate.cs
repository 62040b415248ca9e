using UnityEngine;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 职业项目模板
    /// A project of a career's play: its name, steps (1 to 3), difficulty (1 to 5), the two values it asks, the years
    /// it may take, the resources it starts with, what the working player's own card is worth, the comprehension a
    /// year of it gives, the bonus for finishing it and the core value it adds.
    /// </summary>
    public class CareerProjectTemplate
    {
        public string GUID;

        public string Name;

        public int Step;

        public int Difficult;

        public int ProjectValue1;

        public int ProjectValue2;

        public int YearLimit;

        public int ResourceNum;

        public int SelfWorkValue;

        public int ComprehensionAward;

        public Vector2Int FinishMoneyRewardRange;

        public int CoreValueReward;
    }
}
