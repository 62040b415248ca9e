// Stand-in for the ads SDK's platform (AdsPlatform.Runtime): a reward video always loads, plays at once and reports that it was watched; the plays are kept.
using System.Collections.Generic;
using UnityEngine;

namespace AdsPlatform.Runtime
{
    public class AdsPlatformSdk
    {
        /// <summary>The placements of the videos played so far, oldest first.</summary>
        public static readonly List<string> Played = new List<string>();

        public void LoadRewardedVideoAd(string placementId, RewardVideoLoadEvent loadEvent)
        {
            loadEvent.OnLoadResult(placementId, true);
        }

        public void ShowRewardedVideoAd(string placementId, RewardVideoPlayEvent playEvent)
        {
            Debug.Log("Reward video played to the end: " + placementId);
            Played.Add(placementId);
            playEvent.OnReward(placementId);
        }
    }
}
