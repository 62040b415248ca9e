using System.Collections.Generic;
using SecondLife.Game.LifeExam;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 考试表
    /// The exams' table (Data/ExamDatabase.json): the distractions of the middle exam.
    /// </summary>
    public class ExamDatabase
    {
        public List<ExamDisturbance> Disturbances = new List<ExamDisturbance>();

        public List<ExamDisturbance> GetDisturbancesByType(EnumExamDisturbanceType type)
        {
            return Disturbances.FindAll(d => d.Type == type);
        }
    }
}
