using System.Collections.Generic;
using CatLib;
using SecondLife.Data;
using SecondLife.Evnets;
using SecondLife.Game.LifeInPrison;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;

namespace SecondLife.Commands
{
    /// <summary>
    /// 入狱命令
    /// The player TargetID is sentenced for the crime Title: the fine is paid from their cash, and they go in for
    /// PrisonTerm years under a new prisoner's number, in a cell, the sentence kept among their records.
    /// </summary>
    public class CommandPlayerInPrison : ICommand
    {
        public int TargetID;

        public string Title;

        public int PrisonTerm;

        public long Fine;

        public List<IEvent> Handle()
        {
            var player = App.Make<IRepository>().Get<LifePlayer>(TargetID);
            var random = App.Make<IFixedRandom>();
            var fine = WingjoyEventsFactory.CreateEvent<EventModifyMoney>(TargetID);
            fine.FillData(-Fine);
            player.Money.Value += fine.Money;

            var data = player.InPrisonData;
            data.Name = Title;
            data.Prisonterm = PrisonTerm;
            data.CurPrisonterm = PrisonTerm;
            data.CriminalNumber = random.Range(100000, 1000000).ToString();
            data.CellName = random.Range(1, 10) + "号监舍";
            data.InPrisonRecords.Add(new InPrisonData.InPrisonRecord { Name = Title, Prisonterm = PrisonTerm, Age = player.Age.Value });
            var sentence = WingjoyEventsFactory.CreateEvent<EventPrison>(TargetID);
            sentence.FillData(0, PrisonTerm, data.Score, data.CurPrisonterm);
            return new List<IEvent> { fine, sentence };
        }
    }
}
