// Stand-in for XCharts.SerieAnimation: a serie's fade-in; nothing is drawn, but fadeInFinishCallback runs once the fade-in time has passed.
using System;
using UnityEngine;

namespace XCharts
{
    [Serializable]
    public class SerieAnimation
    {
        // XCharts' default fade-in: no delay, 1000 ms.
        const float FadeInSeconds = 1f;

        public Action fadeInFinishCallback;

        /// <summary>Starts the fade-in of serie on chart: after its duration in game time, the callback runs, unless the serie was removed or the chart destroyed.</summary>
        internal void FadeIn(BaseChart chart, Serie serie)
        {
            float end = Time.time + FadeInSeconds;
            EngineLoop.Schedule(() =>
            {
                if (chart == null || !chart.series.list.Contains(serie))
                    return true;
                if (Time.time < end)
                    return false;
                fadeInFinishCallback?.Invoke();
                return true;
            });
        }

        internal SerieAnimation Clone()
        {
            var copy = (SerieAnimation)MemberwiseClone();
            copy.fadeInFinishCallback = null;
            return copy;
        }
    }
}
