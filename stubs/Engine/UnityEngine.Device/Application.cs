// Stand-in for UnityEngine.Device.Application: the device-facing view of UnityEngine.Application, forwarding to it.
namespace UnityEngine.Device
{
    public static class Application
    {
        public static string persistentDataPath => UnityEngine.Application.persistentDataPath;
        public static string dataPath => UnityEngine.Application.dataPath;
        public static string streamingAssetsPath => UnityEngine.Application.streamingAssetsPath;
        public static RuntimePlatform platform => UnityEngine.Application.platform;
        public static bool isEditor => UnityEngine.Application.isEditor;
        public static bool isMobilePlatform => UnityEngine.Application.isMobilePlatform;
        public static string version => UnityEngine.Application.version;
        public static string identifier => UnityEngine.Application.identifier;
        public static SystemLanguage systemLanguage => UnityEngine.Application.systemLanguage;
        public static NetworkReachability internetReachability => UnityEngine.Application.internetReachability;
        public static void OpenURL(string url) => UnityEngine.Application.OpenURL(url);
        public static void Quit() => UnityEngine.Application.Quit();
    }
}
