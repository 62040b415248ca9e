namespace SecondLife.API
{
    /// <summary>
    /// 城市等级
    /// The size of a city, from the village up; VILLAGE names Village.
    /// </summary>
    public enum EnumCityLevel
    {
        Village,
        City,
        BigCity,
        Metropolis,

        VILLAGE = Village,
    }
}
