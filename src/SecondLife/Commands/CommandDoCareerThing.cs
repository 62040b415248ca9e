using System.Collections.Generic;
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeQuestion;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Commands
{
    /// <summary>
    /// 开始工作活动命令
    /// The self player starts a work thing: a question thing draws one of its questions, a mini-game thing names its
    /// game, and any other thing is settled at once by its chance of success.
    /// </summary>
    public class CommandDoCareerThing : ICommand
    {
        private readonly CareerThing m_Thing;

        public CommandDoCareerThing(CareerThing thing)
        {
            m_Thing = thing;
        }

        public List<IEvent> Handle()
        {
            int id = LifePlayer.SelfPlayer.ID;
            var random = App.Make<IFixedRandom>();
            switch (m_Thing.ThingType)
            {
                case EnumThingType.QUESTION:
                    return new List<IEvent> { new UIEventDoThingsQuestion { AggregateID = id, QuestionConfig = m_Thing.Questions.GetRandomElement(random) } };
                case EnumThingType.MINIGAME:
                    return new List<IEvent> { new UIEventDoThingsMiniGame { AggregateID = id, MiniGameConfig = m_Thing.MiniGame } };
                default:
                    return new CommandCareerThingResult(m_Thing, random.Value < m_Thing.SuccessRate).Handle();
            }
        }
    }
}
