namespace SecondLife.Data.LifeCity
{
    /// <summary>
    /// 区域
    /// The region of the country a city lies in.
    /// </summary>
    public enum EnumRegion
    {
        EastCoast,
        CentralSection,
        NorthWestern,
    }
}
