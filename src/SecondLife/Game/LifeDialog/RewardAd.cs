using System;
using AdsPlatform.Runtime;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.Ads;
using WingjoyBuild.Runtime;

namespace SecondLife.Game.LifeDialog
{
    /// <summary>
    /// 激励广告
    /// The reward video behind an ad option, shown through the framework's ads (CoreMain.Ads) at the reward-video
    /// placement of the build's market; watched runs when it was watched to the end.
    /// </summary>
    internal static class RewardAd
    {
        public static void Play(string adName, Action watched)
        {
            Debug.Log("Reward ad: " + adName);
            var playEvent = new RewardVideoPlayEvent();
            playEvent.Reward += placementId => watched();
            CoreMain.Ads.ShowRewardVideo(AdConfig.Instance(BuildConfiguration.Instance.MarketPlatform).RewardVideoId, playEvent);
        }
    }
}
