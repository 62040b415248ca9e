using NativePlugins;
using UnityEngine;

namespace SecondLife.Helper
{
    /// <summary>
    /// 震动助手
    /// Vibrates the phone, when the player's setting lets it (PlayerPrefs "vibration", on unless set to 0).
    /// </summary>
    public static class VibrationHelper
    {
        private static bool? s_Enable;

        /// <summary>Whether vibration is on.</summary>
        public static bool Enable => s_Enable ??= PlayerPrefs.GetInt("vibration", 1) > 0;

        /// <summary>Turns vibration on or off.</summary>
        public static void SetEnable(bool enable)
        {
            s_Enable = enable;
        }

        /// <summary>Vibrates once in the given way, if vibration is on.</summary>
        public static void Haptic(HapticTypes type)
        {
            if (Enable)
            {
                NativeVibration.Vibrate(type.ToString());
            }
        }
    }
}
