using System.Collections.Generic;
using CatLib;
using SecondLife.API;
using SecondLife.Game.LifeQuestion;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 题库
    /// The question table (Data/QuestionDatabase.json): each exam's questions, the right answer of each first: the
    /// racing team's, the study cards', the driving theory test's, and the middle and high exams'.
    /// </summary>
    public class QuestionDatabase
    {
        /// <summary>The questions of a driving theory test.</summary>
        public const int DriveTheoryCount = 5;

        public List<Question> StudyQuestions = new List<Question>();

        public List<Question> DriveTheoryQuestions = new List<Question>();

        public List<Question> MiddleExamQuestions = new List<Question>();

        public List<Question> HighExamQuestions = new List<Question>();

        /// <summary>The super brain show's questions.</summary>
        public List<Question> SuperBrainQuestions = new List<Question>();

        /// <summary>The racing team's exam (车队入队考试).</summary>
        public List<Question> FleetOfficeQuestions = new List<Question>();

        /// <summary>The questions the team's exam asks.</summary>
        private const int FleetOfficeExamCount = 3;

        /// <summary>The team's exam: three of its questions at random, all of which must be answered right.</summary>
        public List<Question> GetFleetOfficeQuestions()
        {
            var random = App.Make<IFixedRandom>();
            var pool = new List<Question>(FleetOfficeQuestions);
            var questions = new List<Question>();
            while (questions.Count < FleetOfficeExamCount && pool.Count > 0)
            {
                var question = pool.GetRandomElement(random);
                pool.Remove(question);
                questions.Add(question);
            }
            return questions;
        }

        /// <summary>A study question of the subject (of any subject when it has none).</summary>
        public Question GetStudyQuestion(EnumSubject subject, IFixedRandom random)
        {
            var questions = StudyQuestions.FindAll(q => q.Subject == subject);
            return (questions.Count > 0 ? questions : StudyQuestions).GetRandomElement(random);
        }

        /// <summary>The questions of a super brain show (NumericalDatabase.SuperBrainRule.QuestionNum), different and in a random order.</summary>
        public List<Question> GetSuperBrainQuestions()
        {
            return SuperBrainQuestions.GetRandomSpecificNumElement(DatabaseSet.GetDatabase<NumericalDatabase>().SuperBrainRule.QuestionNum);
        }

        /// <summary>Five different theory questions, in a random order.</summary>
        public List<Question> GetDriveTheoryQuestions()
        {
            return DriveTheoryQuestions.GetRandomSpecificNumElement(DriveTheoryCount);
        }
    }
}
