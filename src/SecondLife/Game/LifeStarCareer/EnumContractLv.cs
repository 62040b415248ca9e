namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 合约等级
    /// The level of a star's contract: none, a trainee's, a new artist's (First), an artist's and a first-line
    /// (Key) artist's.
    /// </summary>
    public enum EnumContractLv
    {
        None,
        Trainee,
        First,
        Normal,
        Key,
    }
}
