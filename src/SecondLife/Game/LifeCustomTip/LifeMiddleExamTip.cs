using SecondLife.Definition.ConstantVariable;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 考试提示
    /// The word before an exam starts: the exam named by the text given ("Sing", "Dance" …) is about to begin; it
    /// opens when the player is ready (the tip's close action).
    /// </summary>
    public class LifeMiddleExamTip : CustomTipBase
    {
        protected override void OnShow(object userData)
        {
            AddText("Title", Constant.LocStr.ExamTip);
            AddText("Content", CoreMain.Loc.GS("[LifeMiddleExamTip." + userData + "]"));
            AddButton("Ready", Constant.LocStr.AllReady, Close);
        }
    }
}
