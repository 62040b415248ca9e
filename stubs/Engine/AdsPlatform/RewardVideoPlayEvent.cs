// Stand-in for the ads SDK's reward-video play callbacks (AdsPlatform.Runtime): Reward hears the placement of a video watched to the end.
using System;

namespace AdsPlatform.Runtime
{
    public class RewardVideoPlayEvent
    {
        public event Action<string> Reward;

        internal void OnReward(string placementId)
        {
            Reward?.Invoke(placementId);
        }
    }
}
