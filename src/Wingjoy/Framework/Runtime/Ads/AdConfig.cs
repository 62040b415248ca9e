using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using WingjoyBuild.Runtime;

namespace Wingjoy.Framework.Runtime.Ads
{
    /// <summary>
    /// 广告配置
    /// The ad placements of an app market (table Data/AdConfig.json): the reward video's.
    /// </summary>
    public class AdConfig
    {
        private static List<AdConfig> s_Configs;

        public EnumMarketPlatform Platform;

        public string RewardVideoId;

        /// <summary>The placements of the market.</summary>
        public static AdConfig Instance(EnumMarketPlatform platform)
        {
            s_Configs ??= JsonConvert.DeserializeObject<List<AdConfig>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "AdConfig.json")));
            return s_Configs.First(config => config.Platform == platform);
        }
    }
}
