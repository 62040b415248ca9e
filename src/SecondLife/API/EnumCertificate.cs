namespace SecondLife.API
{
    /// <summary>
    /// 证书
    /// A certificate a player may hold.
    /// </summary>
    public enum EnumCertificate
    {
        DriveLicense,
    }
}
