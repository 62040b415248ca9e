using System.Collections.Generic;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCareer;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 荣誉获得提示
    /// The honours just earned (the List of LifeReward given): how many, and each one's name.
    /// </summary>
    public class LifeShowGiveReward : CustomTipBase
    {
        protected override void OnShow(object userData)
        {
            var rewards = (List<LifeReward>)userData;
            AddText("Title", Constant.LocStr.HornorThisYear);
            AddText("Count", string.Format(CoreMain.Loc.GS("[ShowYearRewardUIGroupLogic.totalHonorThisYearFormat]"), rewards.Count.ArabToChinese()));
            for (int i = 0; i < rewards.Count; i++)
            {
                AddText("Reward" + i, rewards[i].Name);
            }
        }
    }
}
