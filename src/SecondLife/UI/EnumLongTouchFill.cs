namespace SecondLife.UI
{
    /// <summary>
    /// 长按进度样式
    /// How a long press fills its progress: around (radial) or across (horizontal).
    /// </summary>
    public enum EnumLongTouchFill
    {
        Radial,
        Horizontal,
    }
}
