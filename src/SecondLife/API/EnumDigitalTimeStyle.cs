namespace SecondLife.API
{
    /// <summary>
    /// 数码产品款式
    /// A digital product of the regular range, or a limited edition sold dearer.
    /// </summary>
    public enum EnumDigitalTimeStyle
    {
        Normal,
        Limit,
    }
}
