// Stand-in for UnityEngine.SystemInfo: fixed facts about a stand-in device.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "standin-device-0000000000000001";
        public static string deviceModel => "StandIn Phone";
        public static string deviceName => "StandIn";
        public static string operatingSystem => "Android OS 13 / API-33 (stand-in)";
        public static int systemMemorySize => 8192;
    }
}
