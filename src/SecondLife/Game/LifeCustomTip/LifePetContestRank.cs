using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Game.LifePet;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 宠物比赛排名
    /// The ranking of the pet contest (the data: the entries in their order): one line an entry, its medal, number,
    /// contestant, pet, move and score.
    /// </summary>
    public class LifePetContestRank : CustomTipBase
    {
        protected override void OnShow(object userData)
        {
            var ranks = (List<PetCompetitionRankData>)userData;
            AddText("Title", CoreMain.Loc.GS("[LifePetContestRank.Title]"));
            for (int i = 0; i < ranks.Count; i++)
            {
                var rank = ranks[i];
                string medal = rank.Medal == EnumGameMedal.None ? "" : CoreMain.Loc.GS("[LifePetContestRank." + rank.Medal + "]");
                AddText("Rank" + i, string.Format(CoreMain.Loc.GS("[LifePetContestRank.RowFormat]"), medal, rank.Number,
                    rank.FullName, rank.FullRankName ?? rank.PetName, rank.MoveName, rank.Score));
            }
        }
    }
}
