namespace WingjoyBuild.Runtime
{
    /// <summary>
    /// 应用市场
    /// The app markets a build can be published on.
    /// </summary>
    public enum EnumMarketPlatform
    {
        TapTap,
    }
}
