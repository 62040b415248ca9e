// Stand-in for Plugins.AntiAddictionUIKit.AntiAddictionUIKit (TapTap anti-addiction kit): answers from what the caller passes in, with no network.
using System;
using UnityEngine;

namespace Plugins.AntiAddictionUIKit
{
    public static class AntiAddictionUIKit
    {
        // Result codes the kit reports through the Init callback.
        private const int LoginSuccess = 500;
        private const int TimeLimited = 1030;

        private static bool callerSaysAdult;
        private static Action<AntiAddictionCallbackData> asyncCallback;
        private static Action<string> syncCallback;
        private static bool initialized;

        /// <summary>
        /// Stores the callbacks. The second argument is what the caller says about the player: true
        /// (an adult, no time limit) makes Startup answer 500; false makes it answer 1030, the minor's
        /// time limit.
        /// </summary>
        public static void Init(string gameIdentifier, bool useTimeLimit, bool usePaymentLimit, bool showSwitchAccount,
            Action<AntiAddictionCallbackData> handleAsyncAntiAddictionMsg, Action<string> handleSyncAntiAddictMsg)
        {
            callerSaysAdult = useTimeLimit;
            asyncCallback = handleAsyncAntiAddictionMsg;
            syncCallback = handleSyncAntiAddictMsg;
            initialized = true;
        }

        /// <summary>Starts the check for the user identifier; the answer comes through the Init callback on the next frame.</summary>
        public static void Startup(bool useTapLogin, string identifier)
        {
            if (!initialized)
            {
                syncCallback?.Invoke("AntiAddictionUIKit is not initialized: call Init first.");
                return;
            }
            if (string.IsNullOrEmpty(identifier))
            {
                syncCallback?.Invoke("userIdentifier is empty.");
                return;
            }
            var callback = asyncCallback;
            var data = callerSaysAdult
                ? new AntiAddictionCallbackData { code = LoginSuccess }
                : new AntiAddictionCallbackData
                {
                    code = TimeLimited,
                    extras = new MsgExtraParams
                    {
                        title = "健康游戏提示",
                        description = "当前时间段无法游玩，请合理安排时间。",
                        userType = 1,
                        strict_type = 1,
                        limit_tip_type = 0,
                    },
                };
            EngineLoop.Schedule(() =>
            {
                callback?.Invoke(data);
                return true;
            });
        }

        /// <summary>In the real kit this starts the minor's play timer; an adult here has no timer, so nothing runs.</summary>
        public static void EnterGame()
        {
        }
    }
}
