using System.Collections.Generic;
using CatLib;
using SecondLife.API;
using SecondLife.Evnets;
using SecondLife.Data;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace SecondLife.Game.LifeEvent
{
    /// <summary>
    /// 影响
    /// Applies results to the current player of LifeCondition, each as a saved event.
    /// </summary>
    public class Influence
    {
        private const string MoneyProperty = "Money";

        private readonly LifeCondition m_Condition;

        private readonly IFixedRandom m_Random;

        public Influence(LifeCondition condition, IFixedRandom random)
        {
            m_Condition = condition;
            m_Random = random;
        }

        /// <summary>
        /// The stranger joins the life as this to the self player (a friend …) with favor as favorability, living in
        /// the self player's region and kind of city; saved as events.
        /// </summary>
        public LifePlayer BecomeFriend(StrangerData stranger, EnumAppellation appellation, int favor)
        {
            var events = WingjoyEventCache.GetEventList();
            var (region, cityLevel) = CustomHelper.GetRegionAndCityLv(true);
            var player = App.Make<IRepository>().CreateInstance<LifePlayer>();
            var created = WingjoyEventsFactory.CreateEvent<EventPlayerCreated>(player.ID);
            created.FillData(player.ID, appellation, stranger.Gender, region, cityLevel, 0, 0, true, stranger);
            player.InitPlayer(created.Appellation, created.Gender, created.Region, created.CityLevel, 0, 0, false, created.Stranger, 0, true, true);
            events.Add(created);
            var change = WingjoyEventsFactory.CreateEvent<EventPlayerAppellationChange>(player.ID);
            change.FillData(appellation, favor, false, false);
            player.ChangeAppellationLogic(change.Appellation, change.Value, false, false);
            events.Add(change);
            App.Make<IEventStore>().Save(events);
            return player;
        }

        /// <summary>Applies each result in order: its property changes by a number rolled from its Min to its Max.</summary>
        public void GetResult(List<LifeResult> results)
        {
            var player = m_Condition.CurrentPlayer;
            foreach (var result in results)
            {
                if (result.Property == MoneyProperty)
                {
                    player.MoneyModifyEvent(m_Random.Range(result.Min, result.Max, true));
                }
                else
                {
                    LifeEventHelper.ModifyPropertyValueEvent(player, result.Property, result.Min, result.Max);
                }
            }
        }
    }
}
