using System.Collections.Generic;
using CatLib;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeEvent;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeQuestion
{
    /// <summary>
    /// 学习事情
    /// A study card of the university table: its ID, name, what is done and what it may change, the school years it is
    /// offered in (an art card: the art it trains), whether it is an important card, and how it is done: a question
    /// of its subject, a mini-game, or settled at once by its chance of success. Its results apply on success, its
    /// fail results otherwise.
    /// </summary>
    public class StudyThing
    {
        public int Id;

        public string Name;

        public string Thing;

        public string PossibleImpact;

        public EnumThingType ThingType;

        public EnumSubject Subject;

        public EnumGrade MinGrade;

        public EnumGrade MaxGrade;

        public bool Important;

        public ArtType ArtType;

        /// <summary>The chance, from 0 to 1, that a card settled at once succeeds.</summary>
        public double SuccessRate;

        public MiniGameConfig MiniGame;

        public List<LifeResult> SuccessResults = new List<LifeResult>();

        public List<LifeResult> FailResults = new List<LifeResult>();

        /// <summary>Starts the card: its question or mini-game goes to the screen, or it is settled at once.</summary>
        public void HandleThing()
        {
            App.Make<IMessageBus>().SendCommand(new CommandDoStudyThing(this));
        }

        /// <summary>The card's outcome: a score above 0 is a success.</summary>
        public void HandleResult(int score)
        {
            App.Make<IMessageBus>().SendCommand(new CommandStudyThingResult(this, score > 0));
        }
    }
}
