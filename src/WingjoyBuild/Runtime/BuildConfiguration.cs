namespace WingjoyBuild.Runtime
{
    /// <summary>
    /// 构建配置
    /// The settings the game was built with: the app market it is published on.
    /// </summary>
    public class BuildConfiguration
    {
        public static BuildConfiguration Instance { get; } = new BuildConfiguration();

        /// <summary>The app market of this build (the store jump goes to TapTap).</summary>
        public EnumMarketPlatform MarketPlatform { get; } = EnumMarketPlatform.TapTap;
    }
}
