using System;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 自定义提示
    /// A tip of its own kind (the year's honours, an exam's start …): Show puts it up with the data it was given, and
    /// onClose runs when the player closes it.
    /// </summary>
    public abstract class CustomTipBase
    {
        public abstract void Show(object userData, Action onClose);
    }
}
