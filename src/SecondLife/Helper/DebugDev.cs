using UnityEngine;

namespace SecondLife.Helper
{
    /// <summary>
    /// 开发日志
    /// The developers' log lines, written to the engine's log.
    /// </summary>
    public static class DebugDev
    {
        public static void LogError(object message)
        {
            Debug.LogError(message);
        }
    }
}
