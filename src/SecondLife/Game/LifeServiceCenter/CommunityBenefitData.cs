using System.Collections.Generic;
using CatLib;
using SecondLife.Data;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;

namespace SecondLife.Game.LifeServiceCenter
{
    /// <summary>
    /// 社区公益活动
    /// A community activity: who may join (Conditions, told by ConditionDesc, and FailConditionDesc when they are
    /// not met), what joining does to the player and the commonweal value it brings.
    /// </summary>
    public class CommunityBenefitData
    {
        /// <summary>The behaviour of the year that the player joined a community activity.</summary>
        public const string GoCommunityActivity = "GoCommunityActivity";

        public string Name;

        public string Desc;

        public string ConditionDesc;

        public string FailConditionDesc;

        public List<LifeConditionData> Conditions = new List<LifeConditionData>();

        public List<LifeResult> Results = new List<LifeResult>();

        public int CommonwealValue;

        /// <summary>True when the self player may join.</summary>
        public bool CheckCondition()
        {
            var condition = App.Make<LifeCondition>();
            condition.InitCurrentPlayer(LifePlayer.SelfPlayer);
            return condition.CheckConditions(Conditions);
        }

        /// <summary>The self player joins: the results apply, the commonweal value grows, and it is this year's activity.</summary>
        public void ApplyResult()
        {
            var player = LifePlayer.SelfPlayer;
            App.Make<LifeCondition>().InitCurrentPlayer(player);
            App.Make<Influence>().GetResult(Results);
            LifeEventHelper.CommonwealValueModifyEvent(player, CommonwealValue);
            Life.CurrentLife.TriggerBehavior(GoCommunityActivity);
            Life.CurrentLife.HistoryRecordAdd(string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[CommunityActivity.JoinFormat]"), Name));
        }
    }
}
