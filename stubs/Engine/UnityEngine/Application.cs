// Stand-in for UnityEngine.Application: paths (persistentDataPath = $HOTFIX_DATA_DIR or ./save), platform facts, OpenURL and Quit that only log.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        /// <summary>The folder named by HOTFIX_DATA_DIR, else ./save; created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("HOTFIX_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = "save";
                dir = Path.GetFullPath(dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string dataPath => Path.GetFullPath(AppContext.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar);
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static string version { get; set; } = "1.0.0";
        public static string identifier => "com.example.secondlife";
        public static string companyName => "SecondLife";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.ChineseSimplified;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Stand-in helper: the URLs OpenURL was asked to open, in order.</summary>
        public static readonly System.Collections.Generic.List<string> OpenedUrls = new System.Collections.Generic.List<string>();

        /// <summary>Stand-in helper: true once Quit has been called; the player may end its loop on it.</summary>
        public static bool QuitRequested { get; set; }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            QuitRequested = true;
            Debug.Log("Application.Quit(" + exitCode + ")");
        }
    }
}
