using System.Collections.Generic;
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeQuestion;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Commands
{
    /// <summary>
    /// 开始学习事情命令
    /// The self player starts a study card: a question card draws a question of its subject, a mini-game card names its
    /// game, and any other card is settled at once by its chance of success.
    /// </summary>
    public class CommandDoStudyThing : ICommand
    {
        private readonly StudyThing m_Thing;

        public CommandDoStudyThing(StudyThing thing)
        {
            m_Thing = thing;
        }

        public List<IEvent> Handle()
        {
            int id = LifePlayer.SelfPlayer.ID;
            switch (m_Thing.ThingType)
            {
                case EnumThingType.QUESTION:
                    var question = DatabaseSet.GetDatabase<QuestionDatabase>().GetStudyQuestion(m_Thing.Subject, App.Make<IFixedRandom>());
                    return new List<IEvent> { new UIEventDoThingsQuestion { AggregateID = id, QuestionConfig = question } };
                case EnumThingType.MINIGAME:
                    return new List<IEvent> { new UIEventDoThingsMiniGame { AggregateID = id, MiniGameConfig = m_Thing.MiniGame } };
                default:
                    bool success = App.Make<IFixedRandom>().Value < m_Thing.SuccessRate;
                    return new CommandStudyThingResult(m_Thing, success).Handle();
            }
        }
    }
}
