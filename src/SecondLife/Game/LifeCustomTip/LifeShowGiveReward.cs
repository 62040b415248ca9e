using System;
using System.Collections.Generic;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDialog;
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
        public override void Show(object userData, Action onClose)
        {
            var rewards = (List<LifeReward>)userData;
            var dialog = DialogFactory.Dialog()
                .SetTitle(Constant.LocStr.HornorThisYear)
                .AddText(string.Format(CoreMain.Loc.GS("[ShowYearRewardUIGroupLogic.totalHonorThisYearFormat]"), rewards.Count.ArabToChinese()));
            foreach (var reward in rewards)
            {
                dialog.AddText(reward.Name);
            }
            dialog.AddOption(Constant.LocStr.OK).Show(callback: onClose);
        }
    }
}
