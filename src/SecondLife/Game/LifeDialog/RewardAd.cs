using System;
using UnityEngine;

namespace SecondLife.Game.LifeDialog
{
    /// <summary>
    /// 激励广告
    /// The reward video behind an ad option. No ads platform is in this build: the ad plays and reports that it
    /// was watched.
    /// </summary>
    internal static class RewardAd
    {
        public static void Play(string adName, Action watched)
        {
            Debug.Log("Reward ad played: " + adName);
            watched();
        }
    }
}
