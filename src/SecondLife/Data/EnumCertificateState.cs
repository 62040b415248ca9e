namespace SecondLife.Data
{
    /// <summary>
    /// 证书进度
    /// How far a player is on the way to a licence: not registered, registered at the school, passed the theory test,
    /// holds the licence.
    /// </summary>
    public enum EnumCertificateState
    {
        None,
        Registered,
        TheoryPassed,
        Obtained,
    }
}
