using System;
using NativePlugins;

namespace SecondLife.Helper
{
    /// <summary>
    /// 分享助手
    /// Shares a capture of the screen through the phone's share sheet.
    /// </summary>
    public static class ShareHelper
    {
        /// <summary>The words that go with a share when the caller has none of its own.</summary>
        public const string ShareDefaultString = "我在《第二人生》里过完了这一生，快来看看吧！";

        /// <summary>
        /// Shares a capture of the screen with the text (and the link, when there is one) under the title;
        /// onShared runs once the share went through.
        /// </summary>
        public static void ShareScreenCapture(string text, string url, string title, Action onShared)
        {
            var content = string.IsNullOrEmpty(url) ? text : text + " " + url;
            NativeShare.Share(title, content, "ScreenCapture", done =>
            {
                if (done)
                {
                    onShared?.Invoke();
                }
            });
        }
    }
}
