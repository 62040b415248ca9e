// Stand-in for UnityEngine.Application: persistentDataPath ($HOTFIX_DATA_DIR or ./save), version and language, OpenURL and Quit that only log.
using System;
using System.IO;

namespace UnityEngine
{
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

        public static bool isPlaying => true;
        public static string version { get; set; } = "1.0.0";
        public static string companyName => "SecondLife";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.ChineseSimplified;

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            Debug.Log("Application.Quit(" + exitCode + ")");
        }
    }
}
