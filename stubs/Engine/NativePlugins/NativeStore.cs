// Stand-in for opening the app store's page of the game: the jump is recorded.
using System.Collections.Generic;

namespace NativePlugins
{
    public static class NativeStore
    {
        public static readonly List<string> Opened = new List<string>();

        public static void OpenStorePage(string store, string appId) => Opened.Add(store + ":" + appId);
    }
}
