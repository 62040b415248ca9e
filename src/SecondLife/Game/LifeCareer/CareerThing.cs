using System.Collections.Generic;
using CatLib;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeQuestion;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 工作活动
    /// A thing done at work in a career, from the job MinJobId up: a question to answer (one of Questions), a
    /// mini-game, or a thing settled at once by its chance of success. Done well it adds Comprehension to the
    /// career's comprehension and brings its success results; done badly it costs half of that and brings its fail
    /// results.
    /// </summary>
    public class CareerThing
    {
        public int Id;

        public string Name;

        public string Thing;

        public string PossibleImpact;

        public EnumThingType ThingType;

        public int MinJobId;

        /// <summary>The chance, from 0 to 1, that a thing settled at once goes well.</summary>
        public double SuccessRate;

        public List<Question> Questions = new List<Question>();

        public MiniGameConfig MiniGame;

        public int Comprehension;

        public List<LifeResult> SuccessResults = new List<LifeResult>();

        public List<LifeResult> FailResults = new List<LifeResult>();

        /// <summary>Starts the thing: its question or mini-game goes to the screen, or it is settled at once.</summary>
        public void HandleThing()
        {
            App.Make<IMessageBus>().SendCommand(new CommandDoCareerThing(this));
        }

        /// <summary>The thing's outcome: a score above 0 is a success.</summary>
        public void HandleResult(int score)
        {
            App.Make<IMessageBus>().SendCommand(new CommandCareerThingResult(this, score > 0));
        }
    }
}
