using UnityEngine;

namespace SecondLife.Helper
{
    /// <summary>
    /// 开发日志
    /// The developers' trace (the right answer's place, a card's subject …): written to the log only while the
    /// debug checks are off (CustomHelper.DebugClose false), so that a release build keeps it quiet.
    /// </summary>
    public static class DebugDev
    {
        public static void LogError(string message)
        {
            if (!CustomHelper.DebugClose)
            {
                Debug.LogError(message);
            }
        }
    }
}
