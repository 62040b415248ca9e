// Stand-in for UnityEngine.Networking.DownloadHandler: the body of a response, as text.
namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = string.Empty;
    }
}
