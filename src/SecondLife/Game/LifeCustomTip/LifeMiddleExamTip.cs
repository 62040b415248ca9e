using System;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDialog;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 考试提示
    /// The word before an exam starts: the exam named by the text given ("Sing", "Dance" …) is about to begin; the
    /// exam opens when the player is ready.
    /// </summary>
    public class LifeMiddleExamTip : CustomTipBase
    {
        public override void Show(object userData, Action onClose)
        {
            DialogFactory.Dialog()
                .SetTitle(Constant.LocStr.ExamTip)
                .AddText(CoreMain.Loc.GS("[LifeMiddleExamTip." + userData + "]"))
                .AddOption(Constant.LocStr.AllReady)
                .Show(callback: onClose);
        }
    }
}
