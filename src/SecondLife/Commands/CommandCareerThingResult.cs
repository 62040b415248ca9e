using System.Collections.Generic;
using SecondLife.Data;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeQuestion;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Commands
{
    /// <summary>
    /// 工作活动结果命令
    /// A work thing of the self player ended: its success or fail results change the player's attributes and the
    /// career's comprehension moves with it.
    /// </summary>
    public class CommandCareerThingResult : ICommand
    {
        private const int NoBound = -1;

        private readonly CareerThing m_Thing;

        private readonly bool m_Success;

        public CommandCareerThingResult(CareerThing thing, bool success)
        {
            m_Thing = thing;
            m_Success = success;
        }

        public List<IEvent> Handle()
        {
            var player = LifePlayer.SelfPlayer;
            var events = ResultEvents(m_Success ? m_Thing.SuccessResults : m_Thing.FailResults);
            events.Add(player.CareerThingDone(m_Success ? m_Thing.Comprehension : -m_Thing.Comprehension / 2, m_Success));
            events.Add(new UIEventThingDone { AggregateID = player.ID, Success = m_Success });
            return events;
        }

        /// <summary>The changes a thing's results make to the self player's attributes (a study card's as a work thing's).</summary>
        public static List<IEvent> ResultEvents(List<LifeResult> results)
        {
            var events = new List<IEvent>();
            foreach (var result in results)
            {
                events.Add(LifeEventHelper.ModifyIntProperty(LifePlayer.SelfPlayer, result.Property, result.Min, result.Max, NoBound, NoBound));
            }
            return events;
        }
    }
}
