namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 合约等级
    /// The level of a star's contract, from none up to the first-line artist.
    /// </summary>
    public enum EnumContractLv
    {
        None,
        Trainee,
        Normal,
        Key,
        First,
    }
}
