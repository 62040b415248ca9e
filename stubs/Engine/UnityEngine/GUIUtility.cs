// Stand-in for UnityEngine.GUIUtility: the clipboard (systemCopyBuffer) is a plain string.
namespace UnityEngine
{
    public class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }
}
