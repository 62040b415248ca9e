namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 大牌效果
    /// The face card a star may play once a year on the schedule board, for star weight: go where the company asks,
    /// walk slower (-2), a car (+3), a luxury car (+5), a motorcade (two dice), or choose the place oneself.
    /// </summary>
    public enum EnumFaceEffect
    {
        Null,
        AutoToCompanyReq,
        RailCar,
        Foot,
        Car,
        Van,
        Custom,
    }
}
