using System.Collections.Generic;
using CatLib;
using SecondLife.Data;
using SecondLife.Evnets;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Implement;

namespace SecondLife.Commands
{
    /// <summary>
    /// 下一年命令
    /// The current life goes on a year: the year's behaviours are forgotten, the bank pays its interest, every
    /// living player is a year older and is paid for the year's work, and so are their pets older; the self player's
    /// school year moves on. The year's own events follow (the handlers of EventNextYear), then UIEventYearLogicEnd
    /// says the turn is done.
    /// </summary>
    public class CommandNextYear : ICommand
    {
        public List<IEvent> Handle()
        {
            var life = Life.CurrentLife;
            life.NextYear(App.Make<IFixedRandom>());
            foreach (var player in ((Repository)App.Make<IRepository>()).GetAll<LifePlayer>())
            {
                if (!player.IsDead)
                {
                    player.Age.Value++;
                    player.CareerNextYear(life.GameTime);
                    player.StarNextYear();
                    player.CarRaceNextYear();
                    player.FamilyTrainNextYear();
                }
                player.PetsNextYear(App.Make<IFixedRandom>());
            }
            LifePlayer.SelfPlayer.SchoolNextYear(App.Make<IFixedRandom>());
            LifePlayer.BirthNextYear();
            var ev = WingjoyEventsFactory.CreateEvent<EventNextYear>(life.ID);
            ev.FillData(life.GameTime);
            var end = WingjoyEventsFactory.CreateEvent<UIEventYearLogicEnd>(life.ID);
            end.GameTime = life.GameTime;
            return new List<IEvent> { ev, end };
        }
    }
}
