namespace SecondLife.UI
{
    /// <summary>
    /// 长按进度位置
    /// Where a long press shows its progress on the pressed object.
    /// </summary>
    public enum EnumLongTouchFillPos
    {
        Top,
        Bottom,
    }
}
