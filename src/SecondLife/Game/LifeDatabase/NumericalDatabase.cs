using SecondLife.Game.LifeExam;
using UnityEngine;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 数值表
    /// The game's tuning numbers (Data/NumericalDatabase.json).
    /// </summary>
    public class NumericalDatabase
    {
        /// <summary>The seconds between two lines of a project's procedure as they are written out.</summary>
        public float AutoProcedureDescInterval;

        /// <summary>The seconds, from x to y, between two of the project team's passing words.</summary>
        public Vector2 ScrollDescIntervalRange;

        /// <summary>The rules of the super brain show.</summary>
        public SuperBrainRule SuperBrainRule = new SuperBrainRule();

        /// <summary>The numbers of the middle exam's game.</summary>
        public MiddleExamConfig MiddleExamConfig = new MiddleExamConfig();
    }
}
