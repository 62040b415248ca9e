// Stand-in for the phone's vibration motor: each vibration asked for is recorded by its kind.
using System.Collections.Generic;

namespace NativePlugins
{
    public static class NativeVibration
    {
        public static readonly List<string> Vibrated = new List<string>();

        public static void Vibrate(string kind) => Vibrated.Add(kind);
    }
}
