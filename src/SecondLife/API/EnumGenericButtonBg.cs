namespace SecondLife.API
{
    /// <summary>
    /// 通用按钮底图
    /// The background of an activity panel's generic button: the atlas sprite "button_{name}_GeneralButton".
    /// </summary>
    public enum EnumGenericButtonBg
    {
        None,
        Empty,
        Brown1,
        Blue,
        Yellow,
        Orange,
        Red,
        Primary,
        RoundCorners,
        BgType1,
        BigThan200,
    }
}
