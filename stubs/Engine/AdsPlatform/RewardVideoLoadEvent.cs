// Stand-in for the ads SDK's reward-video load callbacks (AdsPlatform.Runtime): LoadResult hears the placement and whether a video loaded.
using System;

namespace AdsPlatform.Runtime
{
    public class RewardVideoLoadEvent
    {
        public event Action<string, bool> LoadResult;

        internal void OnLoadResult(string placementId, bool loaded)
        {
            LoadResult?.Invoke(placementId, loaded);
        }
    }
}
