using System.Collections.Generic;
using CatLib;
using Newtonsoft.Json;
using SecondLife.Data;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 本年公司资源
    /// The resources the star's company (or a freelancer's team) offers this year; one may be chosen, and it succeeds
    /// by its chance, bringing heat and its results.
    /// </summary>
    public class YearCompanyResData
    {
        public string ChooseGuid;

        public bool isSuccess;

        public List<ResArrange> ResArranges = new List<ResArrange>();

        public bool HadChoosed()
        {
            return !string.IsNullOrEmpty(ChooseGuid);
        }

        /// <summary>The self player chooses the resource: rolled by its chance, its heat and results given on success; kept under keyStr.</summary>
        public void Choose(ResArrange arrange, string keyStr)
        {
            var player = LifePlayer.SelfPlayer;
            ChooseGuid = arrange.Guid;
            isSuccess = CustomHelper.SatisfyProbility(arrange.SuccessRate);
            if (isSuccess)
            {
                foreach (var result in arrange.Results)
                {
                    LifeEventHelper.ModifyPropertyValueEvent(player, result.Property, result.Min, result.Max);
                }
                player.StarCore.AddHeat(player, arrange.Heat, arrange.Name);
            }
            Life.CurrentLife.TriggerBehavior(keyStr, JsonConvert.SerializeObject(this));
            Life.CurrentLife.HistoryRecordAdd(string.Format(isSuccess ? "你争取到了{0}，热度提升了{1}。" : "你没能争取到{0}。", arrange.Name, arrange.Heat));
        }

        /// <summary>A resource: its name and text, its chance of success in percent, the heat and results it brings.</summary>
        public class ResArrange
        {
            public string Guid;

            public string Name;

            public string Desc;

            public int SuccessRate;

            public int Heat;

            public List<LifeResult> Results = new List<LifeResult>();

            public string GetCostDesc()
            {
                return string.Format("成功率{0}%", SuccessRate);
            }
        }
    }
}
