using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 宠物比赛规则
    /// The rules of the pet contest: the entry, the two projects, the judging and the prizes.
    /// </summary>
    public class LifePetContestRule : CustomTipBase
    {
        protected override void OnShow(object userData)
        {
            AddText("Title", CoreMain.Loc.GS("[LifePetContestRule.Title]"));
            for (int i = 1; i <= 4; i++)
            {
                AddText("Rule" + i, CoreMain.Loc.GS("[LifePetContestRule.Rule" + i + "]"));
            }
        }
    }
}
