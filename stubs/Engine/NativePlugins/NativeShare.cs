// Stand-in for the phone's share sheet: what is shared is kept, and the share reports that it went through.
using System;
using System.Collections.Generic;

namespace NativePlugins
{
    public static class NativeShare
    {
        /// <summary>The texts shared so far (title, text and the image's file), oldest first.</summary>
        public static readonly List<string> Shared = new List<string>();

        public static void Share(string title, string text, string imagePath, Action<bool> onDone)
        {
            Shared.Add(title + "|" + text + "|" + imagePath);
            onDone?.Invoke(true);
        }
    }
}
