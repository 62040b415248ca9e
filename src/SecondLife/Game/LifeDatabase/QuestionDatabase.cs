using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Game.LifeQuestion;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 题库
    /// The questions of the game (Data/QuestionDatabase.json), the right answer first: the study cards' questions, the
    /// driving theory test's, and the middle and high exams'.
    /// </summary>
    public class QuestionDatabase
    {
        /// <summary>The questions of a driving theory test.</summary>
        public const int DriveTheoryCount = 5;

        public List<Question> StudyQuestions = new List<Question>();

        public List<Question> DriveTheoryQuestions = new List<Question>();

        public List<Question> MiddleExamQuestions = new List<Question>();

        public List<Question> HighExamQuestions = new List<Question>();

        /// <summary>A study question of the subject (of any subject when it has none).</summary>
        public Question GetStudyQuestion(EnumSubject subject, IFixedRandom random)
        {
            var questions = StudyQuestions.FindAll(q => q.Subject == subject);
            return (questions.Count > 0 ? questions : StudyQuestions).GetRandomElement(random);
        }

        /// <summary>Five different theory questions, in a random order.</summary>
        public List<Question> GetDriveTheoryQuestions()
        {
            return DriveTheoryQuestions.GetRandomSpecificNumElement(DriveTheoryCount);
        }
    }
}
