using AdsPlatform.Runtime;

namespace Wingjoy.Framework.Runtime.Ads
{
    /// <summary>
    /// 广告组件
    /// The framework's ads: the ads platform, and reward videos loaded and then shown through it.
    /// </summary>
    public class AdsComponent
    {
        public AdsPlatformSdk AdsPlatform { get; } = new AdsPlatformSdk();

        /// <summary>Loads the reward video of the placement and, once loaded, shows it; playEvent hears the reward.</summary>
        public void ShowRewardVideo(string placementId, RewardVideoPlayEvent playEvent)
        {
            var loadEvent = new RewardVideoLoadEvent();
            loadEvent.LoadResult += (id, loaded) =>
            {
                if (loaded)
                {
                    AdsPlatform.ShowRewardedVideoAd(id, playEvent);
                }
            };
            AdsPlatform.LoadRewardedVideoAd(placementId, loadEvent);
        }
    }
}
