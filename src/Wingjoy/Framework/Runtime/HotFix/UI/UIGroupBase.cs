namespace Wingjoy.Framework.Runtime.HotFix.UI
{
    /// <summary>
    /// 界面打开方式
    /// </summary>
    public enum OpenMode
    {
        /// <summary>
        /// 覆盖式打开界面
        /// </summary>
        Cover,
        /// <summary>
        /// 新打开界面，并关闭所有已打开界面
        /// </summary>
        CloseOther,
        /// <summary>
        /// 切换到顶层打开界面
        /// </summary>
        TopSwitch,
    }
    /// <summary>
    /// Load state of a UI form; None is the default before any load begins.
    /// </summary>
    public enum UIFromStatus
    {
        None,
        Loading,
        Open,
        Close,
    }

    /// <summary>
    /// 消息的委托
    /// </summary>
    /// <param name="userData">第1个参数</param>
    public delegate void MessageReceiver(object userData);
}
