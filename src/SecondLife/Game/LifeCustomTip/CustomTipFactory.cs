using System;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 自定义提示工厂
    /// Shows a tip of type T built from userData; onClose runs when it is closed.
    /// </summary>
    public static class CustomTipFactory
    {
        public static T Show<T>(object userData = null, Action onClose = null) where T : CustomTipBase, new()
        {
            var tip = new T();
            tip.Show(userData, onClose);
            return tip;
        }
    }
}
