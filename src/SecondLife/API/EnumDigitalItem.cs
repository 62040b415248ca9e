namespace SecondLife.API
{
    /// <summary>
    /// 数码产品种类
    /// The kind of a digital product. A phone (MobilePhone stands for the same kind) lets the player reach people far away.
    /// </summary>
    public enum EnumDigitalItem
    {
        Phone,
        Computer,
        Tablet,
        Camera,
        GameConsole,

        MobilePhone = Phone,
    }
}
