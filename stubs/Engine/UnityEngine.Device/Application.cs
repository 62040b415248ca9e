// Stand-in for UnityEngine.Device.Application: the device-facing view of UnityEngine.Application, forwarding to it.
namespace UnityEngine.Device
{
    public static class Application
    {
        public static string persistentDataPath => UnityEngine.Application.persistentDataPath;
        public static string version => UnityEngine.Application.version;
        public static SystemLanguage systemLanguage => UnityEngine.Application.systemLanguage;
        public static void OpenURL(string url) => UnityEngine.Application.OpenURL(url);
        public static void Quit() => UnityEngine.Application.Quit();
    }
}
