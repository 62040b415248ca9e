using System.Collections.Generic;
using CatLib;
using SecondLife.Data;
using SecondLife.Evnets;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;

namespace SecondLife.Commands
{
    /// <summary>
    /// 角色死亡命令
    /// The player TargetID dies, with the title and text of the news and the cause; the self player's death closes
    /// the history with the text. A player already dead does not die again.
    /// </summary>
    public class CommandPlayerDeath : ICommand
    {
        public int TargetID;

        public string Title;

        public string Content;

        public string DeathReason;

        public List<IEvent> Handle()
        {
            var player = App.Make<IRepository>().Get<LifePlayer>(TargetID);
            if (player == null || player.IsDead)
            {
                return new List<IEvent>();
            }
            var ev = WingjoyEventsFactory.CreateEvent<EventPlayerDeath>(TargetID);
            ev.FillData(Title, Content, DeathReason, player.Age.Value);
            player.Die(ev);
            if (player.IsPlayerSelf)
            {
                Life.CurrentLife.HistoryRecordAdd(Content);
                Life.CurrentLife.FlushHistoryRecords();
            }
            return new List<IEvent> { ev, WingjoyEventsFactory.CreateEvent<EventUIRefresh>(TargetID) };
        }
    }
}
