using System.Collections.Generic;
using CatLib;
using SecondLife.Game.LifeQuestion;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 题库
    /// The question table (Data/QuestionDatabase.json): each exam's questions, the right answer of each first.
    /// </summary>
    public class QuestionDatabase
    {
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
    }
}
