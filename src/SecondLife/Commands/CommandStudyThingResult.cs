using System.Collections.Generic;
using SecondLife.Data;
using SecondLife.Evnets;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeQuestion;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;

namespace SecondLife.Commands
{
    /// <summary>
    /// 学习事情结果命令
    /// A study card of the self player ended: its success or fail results change the player's attributes, and the
    /// card is recorded as done.
    /// </summary>
    public class CommandStudyThingResult : ICommand
    {
        private readonly StudyThing m_Thing;

        private readonly bool m_Success;

        public CommandStudyThingResult(StudyThing thing, bool success)
        {
            m_Thing = thing;
            m_Success = success;
        }

        public List<IEvent> Handle()
        {
            var player = LifePlayer.SelfPlayer;
            var events = CommandCareerThingResult.ResultEvents(m_Success ? m_Thing.SuccessResults : m_Thing.FailResults);
            var done = WingjoyEventsFactory.CreateEvent<EventStudyThing>(player.ID);
            done.FillData(m_Thing.Id, m_Thing.ArtType != ArtType.None, m_Success);
            events.Add(done);
            events.Add(new UIEventThingDone { AggregateID = player.ID, Success = m_Success });
            return events;
        }
    }
}
