namespace SecondLife.API
{
    /// <summary>
    /// 证书
    /// A licence a player can sit tests for. The driving licence stands under several names (Drive, Car,
    /// DriverLicense, DriveLicense).
    /// </summary>
    public enum EnumCertificate
    {
        Drive,

        Car = Drive,
        DriverLicense = Drive,
        DriveLicense = Drive,
    }
}
