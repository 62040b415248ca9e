using System.Collections.Generic;
using UnityEngine;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 超级大脑规则
    /// The rules of the super brain show: its questions, the rivals, the question from which a right answer wins
    /// money, the entry fee, and where the viewers' comments start on the screen.
    /// </summary>
    public class SuperBrainRule
    {
        public int QuestionNum;

        public int CompetitorNum;

        public int StartGetBonusQuestionNumCondition;

        public long EntryFee;

        public List<Vector2> BarrageBornPos = new List<Vector2>();
    }
}
