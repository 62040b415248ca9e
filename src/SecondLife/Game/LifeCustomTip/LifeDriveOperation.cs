using SecondLife.Definition.ConstantVariable;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 驾驶操作提示
    /// After the theory test: how the road test's car is driven (the wheel, the pedals, the engine and the signals).
    /// </summary>
    public class LifeDriveOperation : CustomTipBase
    {
        protected override void OnShow(object userData)
        {
            AddText("Title", Constant.LocStr.DriveTestCenter);
            AddText("Content", CoreMain.Loc.GS("[LifeDriveOperation.Content]"));
        }
    }
}
